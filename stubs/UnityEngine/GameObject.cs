// Stand-in for the Unity engine (not rebuilt): GameObject (components, activation, tags, messages, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_dying, m_dontDestroy;
        internal string m_scene;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform);
            Host.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored, whereas Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed) return false;
                var p = m_transform.m_parent;
                return (object)p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Host.Refresh(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour) Host.s_behaviours.Add((MonoBehaviour)c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!Host.Suspended && activeInHierarchy) Host.Sync(c, true);
            return c;
        }

        // ---- component queries ----
        public T GetComponent<T>()
        {
            foreach (var c in m_components) if (c is T) return (T)(object)c;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in m_components) if (c is T) r.Add((T)(object)c);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Walk(this, includeInactive, go => { foreach (var c in go.m_components) if (c is T) r.Add((T)(object)c); });
            return r.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = m_transform; (object)t != null; t = t.m_parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal static void Walk(GameObject go, bool includeInactive, Action<GameObject> visit)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            visit(go);
            foreach (var t in go.m_transform.m_children.ToArray()) Walk(t.gameObject, includeInactive, visit);
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value = null)
        {
            if (Host.SendMessage(this, methodName, value) == 0) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null)
        {
            int n = Host.SendMessage(this, methodName, parameter);
            foreach (var t in m_transform.m_children.ToArray())
                Walk(t.gameObject, false, go => n += Host.SendMessage(go, methodName, parameter));
            if (n == 0) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            foreach (var go in Host.s_objects.ToArray())
                if (!go.m_destroyed && go.activeInHierarchy && go.name == name) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// A tag that matches nothing gives an empty array in this stub, even if the tag is
        /// undefined, while Unity throws for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var r = new List<GameObject>();
            foreach (var go in Host.s_objects.ToArray())
                if (!go.m_destroyed && go.activeInHierarchy && go.tag == tag) r.Add(go);
            return r.ToArray();
        }
    }
}
