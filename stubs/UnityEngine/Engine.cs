// Stand-in for the Unity engine: the player loop and the host's side of it. Unity's own player runs
// scenes built from scene files; here the host registers each scene as code that composes its objects,
// steps frames, sets input and plays the page around the web player. One frame per Step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // --- settings the host gives ---
        public static float frameTime = 1f / 30f;
        public static bool printLog = true;
        /// <summary>The page's answer to Application.ExternalCall/ExternalEval (function or script, arguments).</summary>
        public static Action<string, object[]> page;
        /// <summary>The page's cookies ("name=value; ..."), sent with the player's web requests.</summary>
        public static string cookies = "";
        /// <summary>Everything logged, in order.</summary>
        public static readonly List<string> log = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool makingAsset;
        static int deferDepth;
        static readonly List<GameObject> deferred = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        // Levels asked for this frame, loaded in order at the start of the next one.
        static readonly List<KeyValuePair<int, bool>> pendingLoads = new List<KeyValuePair<int, bool>>();
        internal static int loadedLevel;
        internal static string loadedLevelName = "";

        class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Forgets every object, scene, setting of time and input, and the log: a fresh player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.m_destroyed = true;
                foreach (Component c in go.components) c.m_destroyed = true;
            }
            objects.Clear(); deferred.Clear(); destroyQueue.Clear(); scenes.Clear(); invokes.Clear();
            Coroutines.all.Clear();
            log.Clear();
            deferDepth = 0; pendingLoads.Clear(); loadedLevel = 0; loadedLevelName = ""; makingAsset = false;
            page = null;
            cookies = "";
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            // Screen size is set to a fixed 1024 by 768 here, not taken from a real window as in
            // Unity.
            Screen.width = 1024; Screen.height = 768;
            Physics.Reset();
            // Random is reseeded with 1 on every reset, so each run draws the same numbers; Unity
            // seeds its generator with a varying value at startup.
            Random.generator = new System.Random(1);
            Application.absoluteURL = "";
            Application.dataPath = "";
        }

        // --- composing ---
        /// <summary>Composes objects as a scene file would: Awake and OnEnable come after the whole action,
        /// once every field is set.</summary>
        public static void Compose(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                if (--deferDepth == 0)
                {
                    GameObject[] batch = deferred.ToArray();
                    deferred.Clear();
                    foreach (GameObject go in batch) if (!go.m_destroyed && go.active) Activate(go);
                }
            }
        }

        /// <summary>Makes an asset (a prefab) rather than a scene object: it is not in the scene and gets no
        /// callbacks until it is instantiated.</summary>
        public static T Asset<T>(Func<T> make)
        {
            bool was = makingAsset;
            makingAsset = true;
            try { return make(); }
            finally { makingAsset = was; }
        }

        /// <summary>Registers a scene under the next build index.</summary>
        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
        internal static bool HasScene(int index) { return index >= 0 && index < scenes.Count; }
        internal static void RequestLoad(int index, bool additive)
        {
            if (!HasScene(index)) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
            pendingLoads.Add(new KeyValuePair<int, bool>(index, additive));
        }
        /// <summary>Loads a scene at once (the host's start).</summary>
        public static void LoadScene(int index) { RequestLoad(index, false); DoPendingLoad(); }

        static void DoPendingLoad()
        {
            KeyValuePair<int, bool>[] loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (KeyValuePair<int, bool> load in loads) Load(load.Key, load.Value);
        }

        static void Load(int index, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.transform.root.gameObject.keepOnLoad).ToArray())
                    DestroyNow(go);
                loadedLevel = index;
                loadedLevelName = scenes[index].Key;
            }
            Compose(scenes[index].Value);
            if (!additive)
                foreach (MonoBehaviour b in Live().ToArray())
                {
                    MethodInfo m = Messages.Find(b.GetType(), "OnLevelWasLoaded", index, true);
                    if (m != null && m.GetParameters().Length == 1) Run(b, m, new object[] { index });
                }
        }

        // --- registry and lifecycle ---
        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            objects.Add(go);
            if (deferDepth > 0) deferred.Add(go);
        }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.m_destroyed); }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go.isAsset || deferDepth > 0 && deferred.Contains(go)) return;
            if (go.active) Activate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (go.isAsset || go.m_destroyed) return;
            if (deferDepth > 0) { if (!deferred.Contains(go)) deferred.Add(go); return; }
            go.awoken = true;
            foreach (AudioSource source in go.GetComponents<AudioSource>())
                if (source.playOnAwake && source.enabled) source.Play();
            foreach (Animation anim in go.GetComponents<Animation>())
                if (anim.playAutomatically && anim.enabled && anim.clip != null) anim.Play();
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_destroyed || !go.active) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled && !b.enableSent && go.active && !b.m_destroyed)
                {
                    b.enableSent = true;
                    Call(b, "OnEnable");
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            if (go.isAsset) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null) continue;
                Coroutines.StopAll(b);
                if (b.enableSent) { b.enableSent = false; Call(b, "OnDisable"); }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || !b.awoken || !b.gameObject.active || b.gameObject.isAsset) return;
            if (b.enabled && !b.enableSent) { b.enableSent = true; Call(b, "OnEnable"); }
            else if (!b.enabled && b.enableSent) { b.enableSent = false; Call(b, "OnDisable"); }
        }

        internal static void ScheduleDestroy(Object o, float delay)
        {
            if (ReferenceEquals(o, null)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (go.active && !go.isAsset) Deactivate(go);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, false);
                go.transform.SetParentRaw(null);
                go.m_destroyed = true;
                objects.Remove(go);
                return;
            }
            Component comp = o as Component;
            if (comp != null)
            {
                // Destroying a Transform destroys its whole GameObject here, whereas Unity refuses
                // and logs an error telling the caller to destroy the game object instead.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, true);
                return;
            }
            o.m_destroyed = true;
        }

        static void DestroyComponent(Component c, bool alone)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !c.gameObject.isAsset)
            {
                Coroutines.StopAll(b);
                if (alone && b.enableSent) { b.enableSent = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
            }
            c.m_destroyed = true;
            if (alone || !(c is Transform)) c.gameObject.components.Remove(c);
        }

        // --- messages by name ---
        internal static MethodInfo Method(Type t, string name)
        {
            string key = t.FullName + "::" + name;
            MethodInfo m;
            if (!methodCache.TryGetValue(key, out m))
            {
                m = Messages.Find(t, name, null, false);
                methodCache[key] = m;
            }
            return m;
        }

        internal static object Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return null;
            object r = Run(b, m, null);
            // Any message called this way that returns an IEnumerator is started as a coroutine,
            // Update and Awake included, whereas Unity runs only some messages, such as Start, as
            // coroutines and reports an error for Update.
            if (r is System.Collections.IEnumerator && !b.m_destroyed && b.gameObject.active) b.StartCoroutine((System.Collections.IEnumerator)r);
            return r;
        }

        internal static object Run(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // --- invoke ---
        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = b, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            invokes.RemoveAll(i => i.owner == b && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour b, string method)
        {
            return invokes.Any(i => i.owner == b && i.method == method);
        }
        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (Time.time < i.time || !invokes.Contains(i)) continue;
                if (i.repeat < 0) invokes.Remove(i);
                else i.time += Mathf.Max(i.repeat, 0.0001f);
                Call(i.owner, i.method);
            }
        }

        // --- the loop ---
        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.m_destroyed || !go.active) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && !b.m_destroyed && b.enabled && b.awoken && go.active) yield return b;
                }
            }
        }
        // Update and the other per-frame calls reach a behaviour only once its Start has run.
        internal static void CallAll(string name)
        {
            foreach (MonoBehaviour b in Live())
                if (b.started && Method(b.GetType(), name) != null && !b.m_destroyed && b.enabled && b.gameObject.active) Call(b, name);
        }
        internal static IEnumerable<T> Live<T>() where T : Component
        {
            return objects.ToArray().Where(g => !g.m_destroyed && g.active).SelectMany(g => g.GetComponents<T>());
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            DoPendingLoad();
            WWW.WaitForPending();
            Time.Advance(frameTime);
            Input.NextFrame();

            foreach (MonoBehaviour b in Live().ToArray())
                if (!b.started && !b.m_destroyed && b.enabled && b.gameObject.active)
                {
                    b.started = true;
                    Call(b, "Start");
                }

            // As many fixed steps as game time has passed, as in Unity.
            float frameDelta = Time.deltaTime;
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 0.0001f)
            {
                Time.FixedStep(true, frameDelta);
                CallAll("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
                Coroutines.Resume(Coroutines.Phase.Fixed);
            }
            Time.FixedStep(false, frameDelta);
            CallAll("Update");
            RunInvokes();
            Coroutines.Resume(Coroutines.Phase.Update);
            foreach (Animation a in Live<Animation>()) a.Advance(Time.deltaTime);
            foreach (AudioSource s in Live<AudioSource>()) s.Advance(Time.deltaTime);
            CallAll("LateUpdate");
            Physics.MouseEvents();
            // From the camera step only OnPostRender is sent, to behaviours on enabled cameras;
            // Unity also sends OnPreCull, OnPreRender and OnRenderImage, which are never called
            // here.
            foreach (Camera cam in Live<Camera>().Where(c => c.enabled).ToArray())
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>())
                    if (b.enabled && b.awoken) Call(b, "OnPostRender");
            GUI.RunFrame();
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);

            foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
                if (Time.time >= d.Value) { destroyQueue.Remove(d); DestroyNow(d.Key); }
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// <summary>Steps until the condition holds; false when it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour.</summary>
        public static void Quit() { CallAll("OnApplicationQuit"); }
    }

    internal static class Messages
    {
        static bool Accepts(Type p, object value)
        {
            return value == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsInstanceOfType(value);
        }

        internal static MethodInfo Find(Type type, string name, object value, bool hasArg)
        {
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (hasArg && ps.Length == 1 && Accepts(ps[0].ParameterType, value)) return m;
                    if (ps.Length == 0 && none == null) none = m;
                }
                if (!hasArg && none != null) return none;
            }
            return none;
        }

        static bool Deliver(GameObject go, string method, object value, bool hasArg)
        {
            bool found = false;
            if (go.m_destroyed || !go.active) return false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_destroyed) continue;
                MethodInfo m = Find(b.GetType(), method, value, hasArg);
                if (m == null) continue;
                found = true;
                object r = Engine.Run(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (r is System.Collections.IEnumerator) b.StartCoroutine((System.Collections.IEnumerator)r);
            }
            return found;
        }

        static void Report(GameObject go, string method, bool found, SendMessageOptions options)
        {
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!", go);
        }

        internal static void Send(GameObject go, string method, object value, bool hasArg, SendMessageOptions options)
        {
            Report(go, method, Deliver(go, method, value, hasArg), options);
        }
        internal static void Upwards(GameObject go, string method, object value, bool hasArg, SendMessageOptions options)
        {
            bool found = false;
            for (Transform t = go.transform; t != null; t = t.parent) found |= Deliver(t.gameObject, method, value, hasArg);
            Report(go, method, found, options);
        }
        internal static void Broadcast(GameObject go, string method, object value, bool hasArg, SendMessageOptions options)
        {
            bool found = false;
            foreach (GameObject g in go.SelfAndChildren(false).ToArray()) found |= Deliver(g, method, value, hasArg);
            Report(go, method, found, options);
        }
    }
}
