// The start: does Unity's part for the game's scripts. Like a scene of this game, it holds one object with
// GameManager and runs frames; it stands in for the player's screen: it reads commands from standard input
// or from the file given as the first argument, and after each prints what a player would see and hear.
//   press <object> <method> [arg]   a button handler of an active window, pop or level
//   tap <object> / drag <object>    the click or drag handlers on the named object
//   wait <seconds>                  let the game run
//   pause / resume                  the player leaves the app and comes back
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30;

    public static int Main(string[] args)
    {
        Application.persistentDataPath = Environment.GetEnvironmentVariable("DONTLATE_SAVE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DontLate");
        Directory.CreateDirectory(Application.persistentDataPath);
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.systemLanguage = Language(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

        new GameObject("GameManager").AddComponent<GameManager>();
        Host.Frame(FrameTime);
        Host.Frame(FrameTime);

        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        int printed = 0;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") break;
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("  error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            Host.Frame(FrameTime);
            printed = Print(printed);
        }
        return 0;
    }

    static SystemLanguage Language(string code)
    {
        switch (code)
        {
            case "zh": return SystemLanguage.ChineseSimplified;
            case "ko": return SystemLanguage.Korean;
            case "ja": return SystemLanguage.Japanese;
            default: return SystemLanguage.English;
        }
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
                break;
            case "pause":
                Host.ApplicationPause(true);
                break;
            case "resume":
                Host.ApplicationPause(false);
                break;
            case "tap":
                Host.Click(Find(words[1]));
                break;
            case "drag":
                Host.Drag(Find(words[1]));
                break;
            case "press":
                Press(Find(words[1]), words[2], words.Length > 3 ? words[3] : null);
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    static GameObject Find(string name)
    {
        return Host.Scene().LastOrDefault(g => g.name == name || g.name == name + "(Clone)")
            ?? throw new ArgumentException("no active object " + name);
    }

    static void Press(GameObject target, string method, string arg)
    {
        foreach (var script in target.GetComponents<MonoBehaviour>())
        {
            var m = script.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            m.Invoke(script, arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
            return;
        }
        throw new ArgumentException(target.name + " has no button handler " + method);
    }

    // what the player sees: the open windows, the level, the visible texts; and what was played or asked
    static int Print(int printed)
    {
        var scene = Host.Scene().ToList();
        var windows = scene.Select(g => g.GetComponent<GameBase>()).Where(b => b != null).Select(b => b.GetType().Name);
        Console.WriteLine("  open: " + string.Join(", ", windows));
        // letters laid out one Text each (the result captions) read as one text; letters still waiting above
        // the screen for their animation are not seen
        var texts = scene.SelectMany(g => g.GetComponents<Text>())
            .Where(t => t.enabled && t.color.a > 0 && !string.IsNullOrEmpty(t.text) && t.rectTransform.anchoredPosition.y < 500)
            .GroupBy(t => t.text.Length == 1 ? (object)t.transform.parent : t)
            .Select(g => string.Concat(g.Select(t => t.text))).Distinct();
        Console.WriteLine("  texts: " + string.Join(" | ", texts));
        var records = Host.Records.Skip(printed).ToList();
        if (records.Count > 0) Console.WriteLine("  device: " + string.Join(", ", records));
        var errors = Host.Logs.Where(l => l.StartsWith("error")).ToList();
        Host.Logs.Clear();
        foreach (var e in errors) Console.WriteLine("  " + e);
        return Host.Records.Count;
    }
}
