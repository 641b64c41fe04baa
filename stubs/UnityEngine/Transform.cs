// Stand-in for the Unity engine (not rebuilt): Transform (hierarchy and full TRS maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_pos;
        internal Quaternion m_rot = Quaternion.identity;
        internal Vector3 m_scale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
        public Quaternion localRotation { get { return m_rot; } set { m_rot = value; } }
        public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }
        public Vector3 localEulerAngles { get { return m_rot.eulerAngles; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); }
            set { m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_rot : m_parent.rotation * m_rot; }
            set { m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        /// <summary>
        /// World scale here is the plain product of the local scales, with rotation playing no
        /// part, unlike Unity's lossyScale, which is skewed under rotated, unevenly scaled parents.
        /// </summary>
        public Vector3 lossyScale { get { return m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_pos + m_rot * Vector3.Scale(m_scale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_rot) * (p - m_pos);
            return new Vector3(Div(v.x, m_scale.x), Div(v.y, m_scale.y), Div(v.z, m_scale.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }

        // ---- hierarchy ----
        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if ((object)m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if ((object)p != null) p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Host.Refresh(gameObject);
        }
        public Transform root { get { var t = this; while ((object)t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }
}
