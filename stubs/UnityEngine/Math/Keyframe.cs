// Stand-in for the Unity engine (not rebuilt): Keyframe of an AnimationCurve.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        /// <summary>
        /// Getters only here, while Unity's Keyframe lets all four be set too.
        /// </summary>
        public float time { get { return m_Time; } }
        public float value { get { return m_Value; } }
        public float inTangent { get { return m_InTangent; } }
        public float outTangent { get { return m_OutTangent; } }
    }
}
