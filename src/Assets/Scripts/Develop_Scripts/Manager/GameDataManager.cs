/*
 * Keeps two in-memory stores: read-only data tables loaded from the gamedatas asset bundle, one
 * per DataFile member, and key-value settings files persisted through FileManager. Init must run
 * after the asset bundles are loaded and before any lookup, because lookups on a store that was
 * never filled return only defaults. Every Set or Remove rewrites the whole settings file as JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameDataManager
{
    /// <summary>
    /// Maps a file name to its key-value settings. InitSerializeData fills it, and SetSerializeData
    /// and RemoveSerializeData keep it in step with the file on disk.
    /// </summary>
    public static readonly Dictionary<string, Dictionary<string, string>> m_SerializeDataes = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Holds one data table per DataFile, keyed by each row's first column, with the full row as
    /// the value.
    /// </summary>
    public static readonly Dictionary<DataFile, Dictionary<string, string[]>> m_Dataes = new Dictionary<DataFile, Dictionary<string, string[]>>();

    public static void Init()
    {
        InitDatas();
        InitSerializeData(AppConst.GameGlobalFile);
    }

    private static void InitDatas()
    {
        var fileNames = Enum.GetNames(typeof(DataFile));
        // Indexes i of fileNames and fileIds refer to the same enum member; the cast relies on
        // DataFile being int-backed.
        var fileIds = (int[])Enum.GetValues(typeof(DataFile));
        for (int i = 0; i < fileNames.Length; i++)
        {
            var asset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "GameData_" + fileNames[i]);
            var datas = JsonUtility.FromJson<GameDatas>(asset.text);
            Dictionary<string, string[]> dictionary = new Dictionary<string, string[]>();
            for (int k = 0; k < datas.Datas.Length; k++)
            {
                // Example: a row with Data ["101", "x", "5"] is stored under "101" with the whole
                // array as its value. Two rows with the same first column make Add throw.
                dictionary.Add(datas.Datas[k].Data[0], datas.Datas[k].Data);
            }
            m_Dataes.Add((DataFile)fileIds[i], dictionary);
        }
    }

    /// <summary>
    /// Loads a settings file once; later calls with the same name keep the in-memory copy. When
    /// parsing yields null, an empty dictionary is used.
    /// </summary>
    public static void InitSerializeData(string fileName)
    {
        if (m_SerializeDataes.ContainsKey(fileName))
            return;
        var data = JsonUtility.FromJson<SerializationDictionary<string, string>>(FileManager.ReadFile(fileName));
        m_SerializeDataes.Add(fileName, data == null ? new Dictionary<string, string>() : data.ToDictionary());
    }

    /// <summary>
    /// Returns defaultValue when the file was never loaded or the key is absent.
    /// </summary>
    public static string GetSerializeData(string fileName, string key, string defaultValue = "")
    {
        Dictionary<string, string> dictionary;
        string value;
        if (m_SerializeDataes.TryGetValue(fileName, out dictionary))
        {
            if (dictionary.TryGetValue(key, out value))
                return value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Does nothing, and writes nothing, for a file not loaded through InitSerializeData. Otherwise
    /// it adds or overwrites the key and saves the whole dictionary.
    /// </summary>
    public static void SetSerializeData(string fileName, string key, string value)
    {
        Dictionary<string, string> dictionary;
        if (m_SerializeDataes.TryGetValue(fileName, out dictionary))
        {
            if (dictionary.ContainsKey(key))
                dictionary[key] = value;
            else
                dictionary.Add(key, value);
            var str = JsonUtility.ToJson(new SerializationDictionary<string, string>(dictionary));
            FileManager.WriteFile(fileName, str);
        }
    }

    /// <summary>
    /// Saves the file even when the key was not present.
    /// </summary>
    public static void RemoveSerializeData(string fileName, string key)
    {
        Dictionary<string, string> dictionary;
        if (m_SerializeDataes.TryGetValue(fileName, out dictionary))
        {
            if (dictionary.ContainsKey(key))
                dictionary.Remove(key);
            var str = JsonUtility.ToJson(new SerializationDictionary<string, string>(dictionary));
            FileManager.WriteFile(fileName, str);
        }
    }

    /// <summary>
    /// An unknown table or key gives an empty array, never null.
    /// </summary>
    public static string[] GetData(DataFile fileName, string key)
    {
        Dictionary<string, string[]> dictionary;
        string[] data;
        if (m_Dataes.TryGetValue(fileName, out dictionary))
        {
            if (dictionary.TryGetValue(key, out data))
                return data;
        }
        return new string[0];
    }
}
