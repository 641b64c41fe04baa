// Stand-in for the Unity engine (not rebuilt): PlayerPrefs kept in memory and saved to one text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // File format: one entry per line, "<type letter I/F/S>\t<key>\t<value>", with '\\', tab, CR and LF
    // escaped as \\, \t, \r, \n, so any key or value round-trips.
    public static class PlayerPrefs
    {
        static string m_filePath = "PlayerPrefs.txt";
        static Dictionary<string, object> m_values;
        /// <summary>
        /// Every call takes this lock, so prefs can be used from any thread here, unlike Unity,
        /// which allows PlayerPrefs calls only on the main thread.
        /// </summary>
        static readonly object m_lock = new object();

        // Host only: the file the prefs are loaded from and saved to; setting it reloads on next access.
        public static string FilePath
        {
            set { lock (m_lock) { m_filePath = value; m_values = null; } }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is int ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v = Get(key) as string; return v ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static bool HasKey(string key) { lock (m_lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (m_lock) Values.Remove(key); }
        public static void DeleteAll() { lock (m_lock) Values.Clear(); }

        public static void Save()
        {
            lock (m_lock)
            {
                var sb = new StringBuilder();
                foreach (var kv in Values)
                {
                    string type, text;
                    if (kv.Value is int) { type = "I"; text = ((int)kv.Value).ToString(CultureInfo.InvariantCulture); }
                    else if (kv.Value is float) { type = "F"; text = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture); }
                    else { type = "S"; text = (string)kv.Value; }
                    sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
                }
                string full = Path.GetFullPath(m_filePath);
                string dir = Path.GetDirectoryName(full);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                string tmp = full + ".tmp";
                File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
                File.Move(tmp, full, true);
            }
        }

        static object Get(string key)
        {
            lock (m_lock) { object v; return key != null && Values.TryGetValue(key, out v) ? v : null; }
        }

        static void Set(string key, object value)
        {
            lock (m_lock) Values[key] = value;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (m_values == null) m_values = Load(m_filePath);
                return m_values;
            }
        }

        static Dictionary<string, object> Load(string path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(path)) return values;
            foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3 || parts[0].Length != 1) continue;
                string key = Unescape(parts[1]), text = Unescape(parts[2]);
                int i; float f;
                switch (parts[0][0])
                {
                    case 'I': if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i; break;
                    case 'F': if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f; break;
                    case 'S': values[key] = text; break;
                }
            }
            return values;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'r' ? '\r' : n == 'n' ? '\n' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
