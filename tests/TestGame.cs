// The tests' helper: starts the game afresh the way the start (example/) does, as a restart would:
// it resets the Unity stand-in's world, clears the game's statics, and boots one GameManager object.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class TestGame
{
    public static string SaveDir;

    /// <summary>Boots the game (setUp sets the stand-ins first); keepSave keeps the save file of the previous boot, as a restart does.</summary>
    public static GameManager Boot(bool keepSave = false, SystemLanguage language = SystemLanguage.English, Action setUp = null)
    {
        Host.Reset();
        ClearStatics();
        setUp?.Invoke();
        // A boot that keeps the save still makes a directory when none exists yet; each new one
        // gets a unique Guid name.
        if (!keepSave || SaveDir == null)
        {
            SaveDir = Path.Combine(Path.GetTempPath(), "dontlate-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveDir);
        }
        // These are set before the GameManager exists, so its startup sees them.
        Application.persistentDataPath = SaveDir;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.systemLanguage = language;
        var game = new GameObject("GameManager").AddComponent<GameManager>();
        // Two frames run before returning, so tests see the game after its first updates rather
        // than right after AddComponent.
        Host.Frame();
        Host.Frame();
        return game;
    }

    static System.Collections.Generic.Dictionary<FieldInfo, object> s_Initial;

    // every static back to its start, as a new process would have it: fields to their first values, caches emptied
    public static void ClearStatics()
    {
        // Generic definitions are skipped because their statics can't be read without type
        // arguments; consts are skipped because they can't be set.
        var fields = typeof(GameManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral);
        // The snapshot is taken once, on the first call, which comes before the first GameManager
        // is created.
        s_Initial ??= fields.Where(f => !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (var f in fields)
        {
            // Readonly fields can't be reassigned, so dictionaries held in them are emptied
            // instead; other readonly values stay as they are.
            if (!f.IsInitOnly) f.SetValue(null, s_Initial[f]);
            else if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
        }
    }

    public static T Window<T>(WindowName name) where T : WindowBase => WindowManager.Instance.GetWindow<T>(name);
    public static Window_Start Start => Window<Window_Start>(WindowName.Window_Start);
    public static string Saved(string key) => GameDataManager.GetSerializeData(AppConst.GameGlobalFile, key);

    /// <summary>Boots the game with the save saying the level (0-based) was reached, as a restart after it would.</summary>
    public static void BootAtLevel(int reached, Action setUp = null)
    {
        Boot(setUp: setUp);
        // The first boot only makes the save directory; the second boot reads the written level at
        // startup.
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, reached.ToString());
        Boot(keepSave: true, setUp: setUp);
    }
}

public static class Play
{
    /// <summary>Boots the game and opens the level (0-based) from the start window, as the player would.</summary>
    public static LevelBase Level(int index)
    {
        TestGame.Boot();
        var start = TestGame.Window<Window_Start>(WindowName.Window_Start);
        // The start window opens at index 0, so a step of index reaches that level.
        start.Btn_NextPre(index);
        start.Btn_Start();
        return LevelManager.Instance.m_LevelNow;
    }

    /// <summary>Runs frames until the condition holds; false when it doesn't within the time.</summary>
    public static bool Until(System.Func<bool> condition, float seconds = 60, float step = 1f / 30)
    {
        for (float t = 0; t < seconds; t += step)
        {
            if (condition()) return true;
            Host.Frame(step);
        }
        // A last check after the time runs out, so a condition that becomes true on the final
        // frame still counts.
        return condition();
    }

    /// <summary>Gets the item into the bag and taps it, as the player selects it.</summary>
    public static void Select(string item)
    {
        var bag = TestGame.Window<Window_Bag>(WindowName.Window_Bag);
        // An item already in the bag is reused instead of being fetched a second time.
        var bagItem = bag.HasItem(item) ? bag.m_BusyItems.Find(b => b.m_Info.m_ItemName == item) : bag.GetItem(item);
        Host.Click(bagItem.gameObject);
    }

    /// <summary>Sends a handler to the level as an OperationGetSet tap does: "Name_Parameter".</summary>
    public static void Operation(string name, string parameter = "") =>
        LevelManager.Instance.m_LevelNow.SendMessage("Operation", name + "_" + parameter, SendMessageOptions.DontRequireReceiver);

    public static Window_Result Result => TestGame.Window<Window_Result>(WindowName.Window_Result);
    /// <summary>
    /// Result is null until the result window has been opened.
    /// </summary>
    public static bool Ended => Result != null && Result.gameObject.activeInHierarchy;
    public static bool Won => Ended && Result.m_SuccessFailedGo[0].activeSelf;
    /// <summary>The failure type shown, or -1.</summary>
    public static int FailedType => Ended ? System.Array.FindIndex(Result.m_FailedGo, g => g.activeSelf) : -1;
    /// <summary>How the level stands, for a failing assertion's message.</summary>
    public static string State => "won " + Won + " type " + FailedType + " time " + Time.time + " logs " + string.Join(";", Host.Logs);
    /// <summary>
    /// The level marks a reached stop by setting its x to float.MinValue.
    /// </summary>
    public static bool Arrived(int stop) => LevelManager.Instance.m_LevelNow.m_StopPosX[stop] == float.MinValue;
}
