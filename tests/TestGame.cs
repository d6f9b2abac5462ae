// The tests' helper: starts the game afresh the way the start (example/) does, as a restart would:
// it resets the Unity stand-in's world, clears the game's statics, and boots one GameManager object.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class TestGame
{
    public static string SaveDir;

    /// <summary>Boots the game; keepSave keeps the save file of the previous boot, as a restart does.</summary>
    public static GameManager Boot(bool keepSave = false, SystemLanguage language = SystemLanguage.English)
    {
        Host.Reset();
        ClearStatics();
        if (!keepSave || SaveDir == null)
        {
            SaveDir = Path.Combine(Path.GetTempPath(), "dontlate-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveDir);
        }
        Application.persistentDataPath = SaveDir;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.systemLanguage = language;
        var game = new GameObject("GameManager").AddComponent<GameManager>();
        Host.Frame();
        Host.Frame();
        return game;
    }

    public static void ClearStatics()
    {
        foreach (var type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsLiteral) continue;
                if (!f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                else if (f.GetValue(null) is IDictionary d) d.Clear();
            }
    }

    public static T Window<T>(WindowName name) where T : WindowBase => WindowManager.Instance.GetWindow<T>(name);
}
