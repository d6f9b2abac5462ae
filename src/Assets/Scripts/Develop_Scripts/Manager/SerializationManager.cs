/*
 * Provides wrappers that let Unity's JsonUtility round-trip a List or a Dictionary, and defines
 * the JSON shape of the game data tables.
 */
using System.Collections.Generic;
using UnityEngine;

#region SerializationList
/// <summary>
/// Wraps a list in an object because JsonUtility serializes objects, not a bare list; ToList
/// returns the stored list.
/// </summary>
[System.Serializable]
public class SerializationList<T>
{
    [SerializeField]
    List<T> target;
    public SerializationList(List<T> target)
    {
        this.target = target;
    }
    public List<T> ToList() { return target; }
}
#endregion

#region SerializationDictionary
/// <summary>
/// 序列化中Dictionary的类型的包裹类，因为Unity的序列化不支持Dictionary，只能再外加一层包装
/// </summary>
/// <typeparam name="TKey"></typeparam>
/// <typeparam name="TValue"></typeparam>
[System.Serializable]
public class SerializationDictionary<TKey, TValue> : ISerializationCallbackReceiver
{
    [SerializeField]
    public List<TKey> keys;
    [SerializeField]
    public List<TValue> values;

    /// <summary>
    /// Comes from the constructor before serializing, or is rebuilt in OnAfterDeserialize when
    /// JsonUtility.FromJson fills keys and values.
    /// </summary>
    private Dictionary<TKey, TValue> target;
    public SerializationDictionary(Dictionary<TKey, TValue> target)
    {
        this.target = target;
    }
    public Dictionary<TKey, TValue> ToDictionary() { return target; }

    /// <summary>
    /// Copies keys and values into parallel lists before JsonUtility writes them. A Dictionary
    /// enumerates Keys and Values in matching order, so index i pairs up again on load.
    /// </summary>
    public void OnBeforeSerialize()
    {
        keys = new List<TKey>(target.Keys);
        values = new List<TValue>(target.Values);
    }
    public void OnAfterDeserialize()
    {
        // Pairs entries by index up to the length of the shorter list and drops any extras. A
        // repeated key makes Add throw.
        var count = System.Math.Min(keys.Count, values.Count);
        target = new Dictionary<TKey, TValue>(count);
        for (var i = 0; i < count; ++i)
        {
            target.Add(keys[i], values[i]);
        }
    }
}
#endregion

#region GameDataManager
/// <summary>
/// Matches JSON of the form {"Datas":[{"Data":["key", ...]}]}; GameDataManager uses Data[0] as the
/// row key.
/// </summary>
[System.Serializable]
public class GameDatas
{
    public GameData[] Datas;
}
[System.Serializable]
public class GameData
{
    public string[] Data;
}
#endregion
