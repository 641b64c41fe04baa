// Stand-in for the Unity engine (not rebuilt): Resources.Load from <app dir>/Resources (text files and named images/clips), TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text
        {
            get
            {
                using (var r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) return r.ReadToEnd();
            }
        }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_text = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] s_image = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".tif", ".tiff", ".exr" };
        static readonly string[] s_audio = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            if (file == null) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Type kind = Array.IndexOf(s_text, ext) >= 0 ? typeof(TextAsset)
                : Array.IndexOf(s_image, ext) >= 0 ? (type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D))
                : Array.IndexOf(s_audio, ext) >= 0 ? typeof(AudioClip) : null;
            if (kind == null || !type.IsAssignableFrom(kind)) return null;
            string key = file + "|" + kind.Name;
            Object o;
            if (s_cache.TryGetValue(key, out o) && o) return o;
            // Images and audio become empty objects carrying only the file's name; unlike Unity,
            // no pixels or samples are read.
            o = kind == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(file))
                : kind == typeof(Sprite) ? new Sprite()
                : kind == typeof(Texture2D) ? new Texture2D() : (Object)new AudioClip();
            o.name = Path.GetFileNameWithoutExtension(file);
            return s_cache[key] = o;
        }

        // Case-insensitive lookup of <base>/Resources/<path>.<any extension>.
        static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var parts = (path ?? "").Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string next = null;
                foreach (var d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                dir = next;
            }
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
                if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }
    }
}
