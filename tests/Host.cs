// The host's part for the tests: a fresh player with a temporary PlayerPrefs file and the page address
// pointing into web/, and small helpers to press keys and click for a frame.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    public static readonly string Web = FindWeb();

    static string FindWeb()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "web", "local"))) return Path.Combine(d.FullName, "web");
        throw new DirectoryNotFoundException("web/");
    }

    /// <summary>A fresh player: no objects, no scenes, empty prefs, the page in web/ with the given query.</summary>
    public static void Reset(string query = "", bool booted = true)
    {
        Engine.Reset();
        Engine.printLog = false;
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        Application.absoluteURL = new Uri(Path.Combine(Web, "index.html")).AbsoluteUri + query;
        Application.dataPath = Web;
        ClearStatic(typeof(Languages), "translators");
        ClearStatic(typeof(Languages), "fonts");
        SetStatic(typeof(Languages), "_defaultFont", null);
        SetStatic(typeof(Languages), "runCount", 0);
        SetStatic(typeof(Utils), "_empty", null);
        GameSettings.state = null;
        typeof(GameSettings).GetMethod("Relevel", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        ControlHandler.SetIngameControls(true);
        SaveDesperoStatus.spawnAtEnd = false;
        GameSettings.difficulty = GameSettings.Difficulty.Normal;
        GameSettings.audioMode = AudioMode.on;
        GameSettings.effect3D = false;
        GameSettings.auto_unlock = (string[])GameSettings.levels.Clone();
        // The boot scene has run before any level: the default font is known.
        if (booted) Engine.Compose(() => new GameObject("Languages").AddComponent<Languages>().defaultFont = new Font { name = "GameFont" });
        StartLevelLoader.loadLevel = string.Empty;
        StartLevelLoader.setVictory = false;
        Time.timeScale = 1;
        Channels.SetVolumeForChannel("sfx", 1);
        Channels.SetVolumeForChannel("music", 1);
        // The page answers the game's cookie request, as the page around the web player does.
        Engine.page = (function, args) =>
        {
            if (function == "GetCookies") GameObject.Find((string)args[0]).SendMessage((string)args[1], Engine.cookies);
        };
    }

    public static void ClearStatic(Type t, string field)
    {
        object v = t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(t);
        v.GetType().GetMethod("Clear").Invoke(v, null);
    }
    public static void SetStatic(Type t, string field, object value)
    {
        t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
    public static void Set(object o, string field, object value)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }
    public static object Get(object o, string field)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    /// <summary>Holds a key for one frame, then lets it go for the next.</summary>
    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true); Engine.Step();
        Input.SetKey(key, false); Engine.Step();
    }
    public static void PressButton(string button)
    {
        Input.SetButton(button, true); Engine.Step();
        Input.SetButton(button, false); Engine.Step();
    }
    /// <summary>Clicks at a point in GUI coordinates (origin top left).</summary>
    public static void Click(Vector2 gui)
    {
        Input.SetMousePosition(new Vector3(gui.x, Screen.height - gui.y, 0));
        Input.SetMouseButton(0, true); Engine.Step();
        Input.SetMouseButton(0, false); Engine.Step();
    }
    public static GUIDrawn Drawn(string text)
    {
        return GUI.drawn.FirstOrDefault(d => d.text == text);
    }
    public static bool Logged(string part) { return Engine.log.Any(l => l.Contains(part)); }
    /// <summary>Boots the start's opening (boot scene, then the main menu) and lets the menu settle.</summary>
    public static GLInterface OpenMainMenu(string query = "", params string[] unlocked)
    {
        Reset(query, false);
        if (unlocked.Length > 0) GameSettings.auto_unlock = unlocked;
        Scenes.Register();
        Engine.LoadScene(0);
        Assert.True(Engine.RunUntil(() => Application.loadedLevel == 1, 100));
        Engine.Run(5);
        return (GLInterface)UnityEngine.Object.FindObjectOfType(typeof(GLInterface));
    }
    public static Master2D Master() { return new GameObject("Master2D") { tag = "Master2D" }.AddComponent<Master2D>(); }
    /// <summary>Element2Ds laid out in a column, as a scene's GUI layout would hold them.</summary>
    public static void Elements(params string[] ids)
    {
        for (int i = 0; i < ids.Length; i++) Scenes.Element2D(null, ids[i], new Rect(100, 20 + i * 45, 300, 40), "");
    }
    public static Vector2 Center(string element2D) { return Master2D.Rectangle(element2D).center; }

    public static void NoExceptions()
    {
        string e = Engine.log.Find(l => l.StartsWith("Exception"));
        Assert.True(e == null, e);
    }
}
