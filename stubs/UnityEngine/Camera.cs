// Stand-in for the Unity engine (not rebuilt): Camera (orthographic conversions, ignoring rotation).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var go in Host.s_objects.ToArray())
                    if (!go.m_destroyed && go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var c in go.m_components)
                            if (c is Camera && ((Camera)c).enabled && !c.m_destroyed) return (Camera)c;
                return null;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }

        /// <summary>
        /// Both methods have empty bodies in this stub, so nothing is rendered and no replacement
        /// shader is set, unlike Unity.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void RenderWithShader(Shader shader, string replacementTag) { }
    }
}
