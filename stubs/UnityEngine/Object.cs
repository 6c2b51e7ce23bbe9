// Stand-in for the Unity engine (UnityEngine 3.x/4.x API): Object, GameObject, Component, Behaviour
// and MonoBehaviour. Objects live in the current scene (or are assets, such as prefabs the host makes),
// compare equal to null once destroyed, and are cloned whole by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int instanceId = ++nextId;
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Instantiate of an asset (material, mesh, texture): a copy with its own arrays and tables.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextId;
            for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(this);
                    if (v is Array) f.SetValue(copy, ((Array)v).Clone());
                    else if (v is IDictionary) f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                }
            copy.name = name + "(Clone)";
            return copy;
        }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_destroyed); }
        public override int GetHashCode() { return instanceId; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) && !Alive(b)) return ReferenceEquals(a, null) || ReferenceEquals(b, null) || ReferenceEquals(a, b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object o) { Engine.ScheduleDestroy(o, 0); }
        public static void Destroy(Object o, float t) { Engine.ScheduleDestroy(o, t); }
        public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.active) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) found.Add(c);
            }
            Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool keepOnLoad;
        internal bool awoken;
        bool m_active = true;
        Transform m_transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.makingAsset;
            m_transform = new Transform();
            m_transform.Attach(this);
            components.ToList().ForEach(t => AddComponent(t));
            Engine.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        internal bool activeRaw { set { m_active = value; } }

        public bool active
        {
            get { return m_active; }
            set
            {
                if (m_active == value) return;
                m_active = value;
                if (value) Engine.Activate(this);
                else Engine.Deactivate(this);
            }
        }
        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
        }

        public Component AddComponent(Type type)
        {
            Component c;
            // Asking for a Transform gives back the one every GameObject already has, unlike
            // Unity, which reports that such a component is already added and returns null.
            if (type == typeof(Transform)) return transform;
            c = (Component)Activator.CreateInstance(type, true);
            Serialization.FillNulls(c);
            c.Attach(this);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Engine.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => !c.m_destroyed).ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray(); }

        internal IEnumerable<GameObject> SelfAndChildren(bool includeInactive)
        {
            if (!includeInactive && !active) yield break;
            yield return this;
            foreach (Transform t in transform.children.ToArray())
                foreach (GameObject g in t.gameObject.SelfAndChildren(includeInactive)) yield return g;
        }
        public Component GetComponentInChildren(Type type)
        {
            foreach (GameObject g in SelfAndChildren(false))
            {
                Component c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T)) as T; }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return SelfAndChildren(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return SelfAndChildren(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        /// <summary>
        /// Any string is compared as it stands, so a tag that is not defined simply gives false in
        /// this stub, unlike Unity, which reports an error for it.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                // Slashes at both ends are trimmed, so every path is searched from a root object
                // here, while in Unity only a path that begins with a slash must start at a root.
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.active) return t.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.active && g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws an
            // exception for it.
            return Engine.SceneObjects().FirstOrDefault(g => g.active && g.tag == tag);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects().Where(g => g.active && g.tag == tag).ToArray();
        }

        public void SendMessage(string method) { Messages.Send(this, method, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, object value) { Messages.Send(this, method, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, SendMessageOptions options) { Messages.Send(this, method, null, false, options); }
        public void SendMessage(string method, object value, SendMessageOptions options) { Messages.Send(this, method, value, true, options); }
        public void SendMessageUpwards(string method, object value, SendMessageOptions options) { Messages.Upwards(this, method, value, true, options); }
        public void SendMessageUpwards(string method, SendMessageOptions options) { Messages.Upwards(this, method, null, false, options); }
        public void BroadcastMessage(string method) { Messages.Broadcast(this, method, null, false, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string method, object value) { Messages.Broadcast(this, method, value, true, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string method, SendMessageOptions options) { Messages.Broadcast(this, method, null, false, options); }
        public void BroadcastMessage(string method, object value, SendMessageOptions options) { Messages.Broadcast(this, method, value, true, options); }
    }

    public class Component : Object
    {
        GameObject m_gameObject;
        internal void Attach(GameObject go) { m_gameObject = go; go.components.Add(this); }
        internal virtual void AfterClone(Component source) { }

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string t) { return m_gameObject.tag == t; }

        public Renderer renderer { get { return m_gameObject.renderer; } }
        public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
        public Collider collider { get { return m_gameObject.collider; } }
        public Camera camera { get { return m_gameObject.camera; } }
        public Light light { get { return m_gameObject.light; } }
        public Animation animation { get { return m_gameObject.animation; } }
        public AudioSource audio { get { return m_gameObject.audio; } }
        public ParticleEmitter particleEmitter { get { return m_gameObject.particleEmitter; } }
        public GUIText guiText { get { return m_gameObject.guiText; } }
        public GUITexture guiTexture { get { return m_gameObject.guiTexture; } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
        public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return m_gameObject.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string method) { m_gameObject.SendMessage(method); }
        public void SendMessage(string method, object value) { m_gameObject.SendMessage(method, value); }
        public void SendMessage(string method, SendMessageOptions options) { m_gameObject.SendMessage(method, options); }
        public void SendMessage(string method, object value, SendMessageOptions options) { m_gameObject.SendMessage(method, value, options); }
        public void SendMessageUpwards(string method, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(method, value, options); }
        public void SendMessageUpwards(string method, SendMessageOptions options) { m_gameObject.SendMessageUpwards(method, options); }
        public void BroadcastMessage(string method) { m_gameObject.BroadcastMessage(method); }
        public void BroadcastMessage(string method, object value) { m_gameObject.BroadcastMessage(method, value); }
        public void BroadcastMessage(string method, SendMessageOptions options) { m_gameObject.BroadcastMessage(method, options); }
        public void BroadcastMessage(string method, object value, SendMessageOptions options) { m_gameObject.BroadcastMessage(method, value, options); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool enabledRaw { set { m_enabled = value; } }
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        public static void print(object message) { Debug.Log(message); }
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            IEnumerator e = m.Invoke(this, args) as IEnumerator;
            return e == null ? null : Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
