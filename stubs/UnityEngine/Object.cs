// Stand-in for the Unity engine (not rebuilt): Object (null semantics, Instantiate, Destroy, Find*).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int m_id = ++s_nextId;
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_id; }
        public override int GetHashCode() { return m_id; }
        public override bool Equals(object other)
        {
            var o = other as Object;
            if ((object)o == null && other != null) return false;
            return this == o;
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Dead(Object o) { return (object)o == null || o.m_destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool da = Dead(a), db = Dead(b);
            return da || db ? da && db : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        // ---- destroy ----
        public static void Destroy(Object obj) { Host.Destroy(obj, 0f); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go == null) return;
            // A child object here marks its whole root as kept, unlike Unity, which applies
            // DontDestroyOnLoad only to root GameObjects and their components and only warns for
            // others.
            go.transform.root.gameObject.m_dontDestroy = true;
        }

        // ---- find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Find(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object FindObjectOfType(Type type) { foreach (var o in Find(type)) return o; return null; }

        static IEnumerable<Object> Find(Type type)
        {
            foreach (var go in Host.s_objects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        static Object Clone(Object original, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (srcGo == null)
            {
                // Objects not on a GameObject, other than a Material, are copied member by member
                // here, so their lists, arrays and class fields stay shared with the original;
                // Unity clones them through serialization, which makes new copies.
                var copy = original is Material ? new Material((Material)original) : (Object)original.MemberwiseClone();
                copy.m_id = ++s_nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Host.s_suspend++;
            try
            {
                root = CopyTree(srcGo, null, map);
                foreach (var kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), typeof(Component), map, 0);
                root.name = srcGo.name + "(Clone)";
                root.transform.position = hasPose ? pos : srcGo.transform.position;
                root.transform.rotation = hasPose ? rot : srcGo.transform.rotation;
            }
            finally { Host.s_suspend--; }
            Host.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_activeSelf = src.m_activeSelf;
            Transform s = src.transform, d = go.transform;
            d.m_pos = s.m_pos; d.m_rot = s.m_rot; d.m_scale = s.m_scale;
            if (parent != null) { d.m_parent = parent; parent.m_children.Add(d); }
            map[src] = go; map[s] = d;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (var child in s.m_children) CopyTree(child.gameObject, d, map);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type t)
        {
            FieldInfo[] r;
            if (s_fields.TryGetValue(t, out r)) return r;
            var list = new List<FieldInfo>();
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral && Serializable(f.FieldType))
                    list.Add(f);
            return s_fields[t] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine") return true; // engine value classes (AnimationCurve...) are shared
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static void CopyFields(object src, object dst, Type type, Type stop, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in SerializedFields(t)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the clone here, while Unity's serializer fills a null
            // field of a serializable class with a new default instance.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            var type = v.GetType();
            if (v is Array)
            {
                var a = (Array)v;
                var r = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (v is IList && type.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) r.Add(CopyValue(e, map, depth));
                return r;
            }
            // Engine classes such as AnimationCurve pass by reference, so clone and original share
            // one instance; Unity's serializer gives the clone its own copy.
            if (type.Namespace == "UnityEngine" || depth > 7) return v;
            // The copy keeps the runtime type of the value; Unity's serializer rebuilds a plain
            // class field as the field's declared type.
            var n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, n, type, null, map, depth + 1);
            return n;
        }
    }
}
