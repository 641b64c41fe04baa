// Stand-in for the Unity engine (not rebuilt): renderers, TextMesh, Material/Shader/Texture/Sprite (data only) and Animation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        Material m_material; // per-renderer copy, made on first use of .material

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; m_material = null; } }
        public Material material
        {
            get
            {
                if (m_material == null)
                {
                    var src = m_SharedMaterial ?? (m_SharedMaterial = new Material((Shader)null) { name = "Default-Material" });
                    m_material = new Material(src) { name = src.name + " (Instance)" };
                }
                return m_material;
            }
            set { m_material = value; m_SharedMaterial = value; }
        }
        public Bounds bounds
        {
            get
            {
                // Bounds are a box at the position sized by the absolute world scale, not the
                // rendered geometry as in Unity.
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animation : Behaviour
    {
        bool m_playing;
        public bool isPlaying { get { return m_playing; } }
        /// <summary>
        /// Play only sets a flag and returns true, so isPlaying stays true until Stop; Unity plays
        /// a clip, clears isPlaying when it ends and returns false without one.
        /// </summary>
        public bool Play() { m_playing = true; return true; }
        public void Stop() { m_playing = false; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_all = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name yields a shader, made and cached on first request, while Unity's Find gives
            // null for a shader it does not have.
            if (!s_all.TryGetValue(name, out s)) s_all[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { }
    }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.m_colors) m_colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_floats) m_floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_textures) m_textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_offsets) m_offsets[kv.Key] = kv.Value;
            foreach (var kv in source.m_scales) m_scales[kv.Key] = kv.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public void SetColor(string name, Color value) { m_colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : default(Color); }
        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) { float f; return m_floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetInt(string name, int value) { m_floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetTexture(string name, Texture value) { m_textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_textures.TryGetValue(name, out t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return m_offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { m_scales[name] = value; }
        public Vector2 GetTextureScale(string name) { Vector2 v; return m_scales.TryGetValue(name, out v) ? v : Vector2.one; }
        public bool HasProperty(string name)
        {
            // True only for properties set on this material or copied from its source, whereas
            // Unity reports those the shader declares.
            return m_colors.ContainsKey(name) || m_floats.ContainsKey(name) || m_textures.ContainsKey(name) || m_offsets.ContainsKey(name) || m_scales.ContainsKey(name);
        }

        // Blends the colours and floats present in both materials.
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var kv in start.m_colors) { Color e; if (end.m_colors.TryGetValue(kv.Key, out e)) SetColor(kv.Key, Color.Lerp(kv.Value, e, t)); }
            foreach (var kv in start.m_floats) { float e; if (end.m_floats.TryGetValue(kv.Key, out e)) SetFloat(kv.Key, Mathf.Lerp(kv.Value, e, t)); }
        }
    }
}
