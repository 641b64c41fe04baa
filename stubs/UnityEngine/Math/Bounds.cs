// Stand-in for the Unity engine (not rebuilt): Bounds (axis-aligned box).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        /// <summary>
        /// Unity can set these three; this stub only reads them.
        /// </summary>
        public Vector3 center { get { return m_Center; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }
}
