// Stand-in for the Unity engine (not rebuilt): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        /// <summary>
        /// This tag is read-only here, whereas Unity's Component.tag can also be set.
        /// </summary>
        public string tag { get { return m_gameObject.tag; } }
        public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value = null) { m_gameObject.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object parameter = null) { m_gameObject.BroadcastMessage(methodName, parameter); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!Host.Suspended && m_gameObject != null && m_gameObject.activeInHierarchy) Host.Sync(this, true);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_onEnabled, m_started, m_startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.FindMethod(GetType(), methodName, value == null ? -1 : -2);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = Host.Call(this, m, value) as IEnumerator;
            return routine == null ? null : Host.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.m_name == methodName); }

        public void Invoke(string methodName, float time) { Host.Invoke(this, methodName, time); }
        public void CancelInvoke(string methodName)
        {
            foreach (var i in Host.s_invokes)
                if (ReferenceEquals(i.owner, this) && (methodName == null || i.name == methodName)) i.cancelled = true;
        }
        public bool IsInvoking(string methodName)
        {
            foreach (var i in Host.s_invokes)
                if (!i.cancelled && ReferenceEquals(i.owner, this) && (methodName == null || i.name == methodName)) return true;
            return false;
        }
    }
}
