// Stand-in for the Unity engine: Time (simulated, one step a frame), Input (state the host sets for
// each frame), Screen, Application (scenes the host registered, the page around the web player),
// PlayerPrefs (kept in a file a setting names) and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        internal static float fixedTime;
        internal static void Reset() { time = deltaTime = realtimeSinceStartup = fixedTime = 0; frameCount = 0; timeScale = 1; }
        // Inside a fixed step, deltaTime is the fixed step, as in Unity.
        internal static void FixedStep(bool inside, float frameDelta)
        {
            deltaTime = inside ? fixedDeltaTime : frameDelta;
            if (inside) fixedTime += fixedDeltaTime;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static HashSet<string> keys = new HashSet<string>(), prevKeys = new HashSet<string>(), nextKeys = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>(), nextAxes = new Dictionary<string, float>();
        static Vector3 m_mousePosition, nextMouse;
        static readonly List<char> typed = new List<char>();
        internal static readonly List<Event> frameEvents = new List<Event>();

        // Unity's default input manager: buttons and the keys behind them.
        static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
        {
            { "Jump", new[] { KeyCode.Space } },
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
            { "Cancel", new[] { KeyCode.Escape } },
            { "Submit", new[] { KeyCode.Return } },
        };
        static readonly Dictionary<string, KeyCode[]> axisKeys = new Dictionary<string, KeyCode[]>
        {
            { "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D } },
            { "Vertical", new[] { KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W } },
        };

        internal static void Reset()
        {
            keys.Clear(); prevKeys.Clear(); nextKeys.Clear(); axes.Clear(); nextAxes.Clear(); typed.Clear(); frameEvents.Clear();
            m_mousePosition = nextMouse = Vector3.zero;
        }

        // --- the host's side: state for the next frame ---
        public static void SetKey(KeyCode key, bool down) { Set("key:" + key, down); }
        public static void SetButton(string button, bool down) { Set("button:" + button, down); }
        public static void SetMouseButton(int button, bool down) { Set("key:" + (KeyCode.Mouse0 + button), down); }
        public static void SetAxis(string axis, float value) { nextAxes[axis] = value; }
        public static void SetMousePosition(Vector3 screenPosition) { nextMouse = screenPosition; }
        public static void Type(string text) { typed.AddRange(text); }
        static void Set(string name, bool down) { if (down) nextKeys.Add(name); else nextKeys.Remove(name); }

        internal static void NextFrame()
        {
            prevKeys = keys;
            keys = new HashSet<string>(nextKeys);
            axes = new Dictionary<string, float>(nextAxes);
            Vector3 mouseDelta = nextMouse - m_mousePosition;
            m_mousePosition = nextMouse;
            if (!nextAxes.ContainsKey("Mouse X")) axes["Mouse X"] = mouseDelta.x * 0.1f;
            if (!nextAxes.ContainsKey("Mouse Y")) axes["Mouse Y"] = mouseDelta.y * 0.1f;

            frameEvents.Clear();
            Vector2 guiMouse = new Vector2(m_mousePosition.x, Screen.height - m_mousePosition.y);
            for (int b = 0; b < 3; b++)
            {
                if (GetMouseButtonDown(b)) frameEvents.Add(new Event(EventType.MouseDown) { button = b, mousePosition = guiMouse });
                else if (GetMouseButton(b) && mouseDelta != Vector3.zero) frameEvents.Add(new Event(EventType.MouseDrag) { button = b, mousePosition = guiMouse });
                if (GetMouseButtonUp(b)) frameEvents.Add(new Event(EventType.MouseUp) { button = b, mousePosition = guiMouse });
            }
            foreach (string k in keys.Where(k => k.StartsWith("key:") && !prevKeys.Contains(k)))
            {
                KeyCode code = (KeyCode)Enum.Parse(typeof(KeyCode), k.Substring(4));
                if (code < KeyCode.Mouse0) frameEvents.Add(new Event(EventType.KeyDown) { keyCode = code, mousePosition = guiMouse });
            }
            foreach (char c in typed) frameEvents.Add(new Event(EventType.KeyDown) { character = c, mousePosition = guiMouse });
            typed.Clear();
        }

        static bool Held(HashSet<string> set, string button)
        {
            KeyCode[] ks;
            return set.Contains("button:" + button) || buttonKeys.TryGetValue(button, out ks) && ks.Any(k => set.Contains("key:" + k));
        }

        public static bool GetKey(KeyCode key) { return keys.Contains("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains("key:" + key) && !prevKeys.Contains("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains("key:" + key) && prevKeys.Contains("key:" + key); }
        public static bool GetButton(string button) { return Held(keys, button); }
        public static bool GetButtonDown(string button) { return Held(keys, button) && !Held(prevKeys, button); }
        public static bool GetButtonUp(string button) { return !Held(keys, button) && Held(prevKeys, button); }
        public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }
        public static float GetAxisRaw(string axis)
        {
            float v;
            if (axes.TryGetValue(axis, out v)) return v;
            KeyCode[] ks;
            if (!axisKeys.TryGetValue(axis, out ks)) return 0;
            float r = 0;
            for (int i = 0; i < ks.Length; i++) if (GetKey(ks[i])) r += i % 2 == 0 ? -1 : 1;
            return Mathf.Clamp(r, -1, 1);
        }
        /// <summary>
        /// Returns the raw value unchanged, unlike Unity, whose GetAxis smooths keyboard axes
        /// toward their target using the input manager's sensitivity and gravity. So here a held
        /// arrow key reads a full -1 or 1 in its very first frame.
        /// </summary>
        public static float GetAxis(string axis) { return GetAxisRaw(axis); }
        public static bool anyKey { get { return keys.Count > 0; } }
        public static bool anyKeyDown { get { return keys.Any(k => !prevKeys.Contains(k)); } }
        public static Vector3 mousePosition { get { return m_mousePosition; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 unless the host assigns other values, unlike Unity, which reports
        /// the size of the actual player window.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5, WindowsEditor = 7
    }

    public static class Application
    {
        /// <summary>The page address the web player runs in (the host gives it).</summary>
        public static string absoluteURL = "";
        /// <summary>The folder of the player's data (the host gives it).</summary>
        public static string dataPath = "";
        public static RuntimePlatform platform = RuntimePlatform.WindowsWebPlayer;
        public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; } }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is false in the editor outside play
        /// mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get { return Engine.loadedLevel; } }
        public static string loadedLevelName { get { return Engine.loadedLevelName; } }
        public static void LoadLevel(int index) { Engine.RequestLoad(index, false); }
        public static void LoadLevel(string name) { Engine.RequestLoad(Engine.SceneIndex(name), false); }
        public static void LoadLevelAdditive(int index) { Engine.RequestLoad(index, true); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLoad(Engine.SceneIndex(name), true); }
        public static bool CanStreamedLevelBeLoaded(int index) { return Engine.HasScene(index); }
        public static bool CanStreamedLevelBeLoaded(string name) { return Engine.SceneIndex(name) >= 0; }
        /// <summary>
        /// Any registered scene counts as fully streamed in this stub, unlike Unity, which returns
        /// the real download progress of a streamed web player level.
        /// </summary>
        public static float GetStreamProgressForLevel(int index) { return Engine.HasScene(index) ? 1 : 0; }
        public static float GetStreamProgressForLevel(string name) { return Engine.SceneIndex(name) >= 0 ? 1 : 0; }
        public static void ExternalCall(string functionName, params object[] args)
        {
            if (Engine.page != null) Engine.page(functionName, args);
        }
        public static void ExternalEval(string script)
        {
            if (Engine.page != null) Engine.page(script, new object[0]);
        }
        public static void Quit() { Engine.Quit(); }
    }

    public static class PlayerPrefs
    {
        /// <summary>The file the preferences are kept in (a setting; tests use a fresh temporary one).</summary>
        public static string file = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Path.GetTempPath(), "unity-playerprefs.json");
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static Dictionary<string, string> Values()
        {
            if (loadedFrom != file)
            {
                loadedFrom = file;
                values = File.Exists(file)
                    ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                    : new Dictionary<string, string>();
            }
            return values;
        }
        static void Save() { File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(values)); }

        public static bool HasKey(string key) { return Values().ContainsKey(key); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values().TryGetValue(key, out v) ? v : defaultValue;
        }
        /// <summary>
        /// Writes the whole file again on every change, unlike Unity, which keeps changes in memory
        /// and writes them to disk only at certain points, such as on quitting.
        /// </summary>
        public static void SetString(string key, string value) { Values()[key] = value; Save(); }
        public static void DeleteKey(string key) { Values().Remove(key); Save(); }
        public static void DeleteAll() { Values().Clear(); Save(); }
    }

    public static class Debug
    {
        /// <summary>
        /// The context argument is ignored in this stub, unlike Unity, whose console uses it to
        /// highlight that object when the message is selected.
        /// </summary>
        static void Write(string kind, object message, Object context)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            Engine.log.Add(line);
            if (Engine.printLog) Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message, null); }
        public static void Log(object message, Object context) { Write("", message, context); }
        public static void LogWarning(object message) { Write("Warning: ", message, null); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message, context); }
        public static void LogError(object message) { Write("Error: ", message, null); }
        public static void LogError(object message, Object context) { Write("Error: ", message, context); }
        public static void LogException(Exception e) { Write("Exception: ", e, null); }
        /// <summary>
        /// Both overloads draw nothing in this stub, unlike Unity, which draws the line in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
