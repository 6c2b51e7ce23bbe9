// Stand-in for the Unity engine: what Unity's serializer does to components. Fresh components get
// non-null serialized fields, and Instantiate copies the serialized state of a whole hierarchy with
// references inside it pointing to the clone's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }
        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
        }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (IsSerialized(f)) yield return f;
        }

        internal static void FillNulls(object o) { FillNulls(o, 0); }
        static void FillNulls(object o, int depth)
        {
            if (depth > 7) return;
            Type stop = o is Component ? typeof(MonoBehaviour) : typeof(object);
            if (o is Component && !(o is MonoBehaviour)) return;
            foreach (FieldInfo f in SerializedFields(o.GetType(), stop))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(o, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object v = Activator.CreateInstance(t);
                    FillNulls(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        // Copies a value the way serialization would, pointing references into the clone.
        internal static object Copy(object v, Dictionary<Object, Object> map, bool serializedOnly, int depth)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                // Arrays of more than one dimension get a shallow clone here, unlike Unity, whose
                // serializer does not handle them. A Unity clone therefore keeps whatever its
                // field initializer gives.
                if (a.Rank != 1) return a.Clone();
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, serializedOnly, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(Copy(e, map, serializedOnly, depth + 1));
                return r;
            }
            if (IsSerializableClass(t) && depth < 8)
            {
                object r = Activator.CreateInstance(t);
                foreach (FieldInfo f in SerializedFields(t, typeof(object)))
                    f.SetValue(r, Copy(f.GetValue(v), map, serializedOnly, depth + 1));
                return r;
            }
            return serializedOnly ? Skip : v;
        }
        internal static readonly object Skip = new object();

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool script = from is MonoBehaviour;
            IEnumerable<FieldInfo> fields;
            if (script)
                fields = SerializedFields(from.GetType(), typeof(MonoBehaviour));
            else
            {
                List<FieldInfo> all = new List<FieldInfo>();
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    all.AddRange(t.GetFields(Fields).Where(f => !f.IsStatic && !f.IsInitOnly));
                fields = all;
            }
            foreach (FieldInfo f in fields)
            {
                object v = Copy(f.GetValue(from), map, script, 0);
                if (v != Skip) f.SetValue(to, v);
            }
            to.AfterClone(from);
            Behaviour bf = from as Behaviour;
            if (bf != null && script) ((Behaviour)to).enabledRaw = bf.enabled;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null) return original.CloneAsset();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = null;
            Engine.Compose(() =>
            {
                root = CloneHierarchy(source, null, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    Component from = pair.Key as Component;
                    if (from != null && !(from is Transform)) Serialization.CopyFields(from, (Component)pair.Value, map);
                }
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            });
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            map[source] = go;
            map[source.transform] = go.transform;
            go.tag = source.tag;
            go.layer = source.layer;
            go.transform.SetParentRaw(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CloneHierarchy(child.gameObject, go.transform, map);
            if (!source.active) go.activeRaw = false;
            return go;
        }
    }
}
