// The start: does Unity's part for the game's scripts. Like a scene of this game, it holds one object with
// GameManager and runs frames; it stands in for the player's screen: it reads commands from standard input
// or from the file given as the first argument, and after each prints what a player would see and hear.
//   press <object> <method> [arg]   a button handler of an active window, pop or level
//   tap <object> / drag <object>    the click or drag handlers on the named object, or on the bag's item holding that item
//   op <Handler>[_<parameter>] [+Item]... [-Item]... [?Item]
//                                   a tap on a thing of the open level carrying OperationGetSet, as its prefab object
//                                   would be set: items it gives, deletes, and the item that must be selected
//   slide <pixels>                  the player slides across the screen (negative: to the left)
//   wait <seconds>                  let the game run
//   pause / resume                  the player leaves the app and comes back
//   offline / online                the device loses and gets back its network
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
            case "op":
                Operation(words);
                break;
            case "slide":
                Slide(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "offline":
                Application.internetReachability = NetworkReachability.NotReachable;
                break;
            case "online":
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    static GameObject Find(string name)
    {
        var scene = Host.Scene().ToList();
        return scene.LastOrDefault(g => g.name == name || g.name == name + "(Clone)")
            ?? scene.Select(g => g.GetComponent<BagItem>()).LastOrDefault(b => b != null && b.m_Info?.m_ItemName == name)?.gameObject
            ?? throw new ArgumentException("no active object " + name);
    }

    // the level's prefab objects are not here: the start makes the tapped one, set up as it would be, and clicks it
    static void Operation(string[] words)
    {
        var level = LevelManager.Instance.m_LevelNow;
        if (level == null || !level.gameObject.activeInHierarchy) throw new ArgumentException("no open level");
        var go = new GameObject(words[1]);
        go.transform.SetParent(level.transform, false);
        go.AddComponent<Image>();
        var op = go.AddComponent<OperationGetSet>();
        var handler = words[1].Split('_', 2);
        op.m_OperationName = handler[0];
        op.m_Parameters = handler.Length > 1 ? handler[1] : string.Empty;
        string[] Items(char sign) => words.Skip(2).Where(w => w[0] == sign).Select(w => w.Substring(1)).ToArray();
        op.m_GetItemNames = Items('+');
        op.m_DeleteItemNames = Items('-');
        op.m_SelectItemName = Items('?').FirstOrDefault();
        op.m_InVisiable = op.m_Visiable = op.m_Raycast = op.m_InRaycast = new MaskableGraphic[0];
        Host.Click(go);
        UnityEngine.Object.Destroy(go);
    }

    // the player presses mid-screen, slides over a few frames and lets go
    static void Slide(float pixels)
    {
        var from = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Host.SetMouse(from, down: true);
        Host.Frame(FrameTime);
        for (int i = 1; i <= 5; i++)
        {
            Host.SetMouse(from + new Vector2(pixels * i / 5, 0));
            Host.Frame(FrameTime);
        }
        Host.SetMouse(from + new Vector2(pixels, 0), up: true);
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
        // what is scaled to zero, such as a pop before it opens, is not seen
        scene = scene.Where(g => g.transform.lossyScale.x != 0 && g.transform.lossyScale.y != 0).ToList();
        var windows = scene.Where(g => g.GetComponent<GameBase>() != null).Select(g => g.name.Replace("(Clone)", string.Empty));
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
