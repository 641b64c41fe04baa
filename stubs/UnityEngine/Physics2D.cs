// Stand-in for the Unity engine (not rebuilt): 2D colliders, Rigidbody2D (no simulation), point-query Raycast, LayerMask.
namespace UnityEngine
{
    public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            if (scale.x == 0f || scale.y == 0f) return false; // a collider scaled to nothing holds no point
            var l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Contains(new Vector2(l.x - offset.x, l.y - offset.y));
        }
        internal virtual bool Contains(Vector2 local) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool Contains(Vector2 l) { return Mathf.Abs(l.x) <= size.x * 0.5f && Mathf.Abs(l.y) <= size.y * 0.5f; }
    }

    public class Rigidbody2D : Component
    {
        public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;

        public Vector2 position
        {
            get { var p = transform.position; return new Vector2(p.x, p.y); }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        /// <summary>
        /// WakeUp and Sleep do nothing here and sleepMode is only stored, unlike Unity, where they
        /// change whether the body is simulated.
        /// </summary>
        public void WakeUp() { }
        public void Sleep() { }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Point query: the enabled collider under origin with the smallest world z (then the newest).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return new RaycastHit2D { collider = OverlapPoint(origin, layerMask) };
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Collider2D best = null;
            float bestZ = 0f;
            foreach (var go in Host.s_objects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.m_components)
                {
                    var col = c as Collider2D;
                    if (col == null || !col.enabled || !col.OverlapPoint(point)) continue;
                    float z = go.transform.position.z;
                    if (best == null || z < bestZ || (z == bestZ && col.m_id > best.m_id)) { best = col; bestZ = z; }
                }
            }
            return best;
        }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Only Unity's built-in layer names are known; any other name gives -1, whereas Unity
            // also resolves the layers named in the project's settings.
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }    }
}
