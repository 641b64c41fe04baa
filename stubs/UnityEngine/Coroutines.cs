// Stand-in for the Unity engine (not rebuilt): yield instructions, Coroutine and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Kind { Frame, Seconds, Fixed, Nested, Op }
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_name;
        internal Kind m_kind;
        internal int m_frame;
        internal double m_until;
        internal long m_step;
        internal Coroutine m_wait;
        internal AsyncOperation m_op;
        internal bool m_done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        /// <summary>
        /// Unlike Unity's AsyncOperation, this has no progress property, and isDone turns true only
        /// when Host runs the queued load.
        /// </summary>
        public virtual bool isDone { get { return m_done; } }
        public bool allowSceneActivation { get; set; } = true;
    }
}
