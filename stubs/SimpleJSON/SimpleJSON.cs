// Working replacement for the SimpleJSON library (no registry serves it), written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
	}

	public abstract class JSONNode : IEnumerable
	{
		// A key or index that is missing reads as a lazy node: it equals null until something is written through it.
		public virtual JSONNode this[string key] { get { return new JSONLazyCreator(null, key, -1); } set { } }
		public virtual JSONNode this[int index] { get { return new JSONLazyCreator(null, null, index); } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string key, JSONNode item) { }
		public void Add(JSONNode item) { Add(null, item); }
		public virtual IEnumerator GetEnumerator() { yield break; }

		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual double AsDouble
		{
			get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) ? d : 0; }
		}
		public virtual int AsInt
		{
			// Text that is not an integer falls back to the double, truncated and clamped to the
			// int range, so "2.7" gives 2 and "1e10" gives int.MaxValue. SimpleJSON's AsInt gives
			// 0 for both.
			get { int i; if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i; double d = AsDouble; return d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d; }
		}
		public virtual bool AsBool
		{
			// Only "true" in any letter case, or a nonzero number, counts as true, so "yes" is
			// false here. SimpleJSON's AsBool tries a bool parse and otherwise treats any
			// non-empty text as true.
			get { string v = Value; return string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) || AsDouble != 0; }
		}

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal abstract void Write(StringBuilder sb);

		// null, an unwritten lazy node and a JSON null literal all count as null.
		internal static bool IsNull(object o)
		{
			if (o is null) return true;
			if (o is JSONLazyCreator lazy) return IsNull(lazy.m_real);
			return o is JSONData data && data.m_kind == JSONData.Kind.Null;
		}
		// What gets stored as a child: C# null becomes a JSON null, a written lazy node its real node.
		internal static JSONNode Stored(JSONNode n)
		{
			if (n is JSONLazyCreator lazy) n = lazy.m_real;
			return n is null ? JSONData.Null() : n;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		public static implicit operator string(JSONNode d) { return IsNull(d) ? null : d.Value; }
		public static implicit operator JSONNode(int n) { return new JSONData(n); }

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// Returns null for anything that is not one complete JSON value.
		public static JSONNode Parse(string text)
		{
			// Any malformed input or trailing text yields null here. SimpleJSON's own parser is
			// lenient: it accepts much that is not strict JSON and throws on some errors, such as
			// unbalanced quotes.
			if (text == null) return null;
			try
			{
				int pos = 0;
				JSONNode node = new Parser(text).Read(ref pos);
				Parser.SkipSpace(text, ref pos);
				return pos == text.Length ? node : null;
			}
			catch (Exception) { return null; }
		}

		private sealed class Parser
		{
			private readonly string m_text;
			public Parser(string text) { m_text = text; }

			public static void SkipSpace(string t, ref int p)
			{
				while (p < t.Length && (char.IsWhiteSpace(t[p]) || t[p] == '\uFEFF')) p++;
			}

			private void Expect(ref int p, char c)
			{
				SkipSpace(m_text, ref p);
				if (p >= m_text.Length || m_text[p] != c) throw new FormatException();
				p++;
			}

			private bool Next(ref int p, char c)
			{
				SkipSpace(m_text, ref p);
				if (p < m_text.Length && m_text[p] == c) { p++; return true; }
				return false;
			}

			public JSONNode Read(ref int p)
			{
				SkipSpace(m_text, ref p);
				if (p >= m_text.Length) throw new FormatException();
				char c = m_text[p];
				if (c == '{')
				{
					p++;
					var obj = new JSONClass();
					if (Next(ref p, '}')) return obj;
					do
					{
						SkipSpace(m_text, ref p);
						string key = ReadString(ref p);
						Expect(ref p, ':');
						obj.Add(key, Read(ref p));
					} while (Next(ref p, ','));
					Expect(ref p, '}');
					return obj;
				}
				if (c == '[')
				{
					p++;
					var arr = new JSONArray();
					if (Next(ref p, ']')) return arr;
					do arr.Add(Read(ref p)); while (Next(ref p, ','));
					Expect(ref p, ']');
					return arr;
				}
				if (c == '"') return new JSONData(ReadString(ref p));
				int start = p;
				while (p < m_text.Length && (char.IsLetterOrDigit(m_text[p]) || "+-.".IndexOf(m_text[p]) >= 0)) p++;
				string word = m_text.Substring(start, p - start);
				if (word == "true" || word == "false") return new JSONData(word == "true");
				if (word == "null") return JSONData.Null();
				double d;
				if (word.Length == 0 || !(char.IsDigit(word[0]) || word[0] == '-') || !char.IsDigit(word[word.Length - 1])
					|| !double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					throw new FormatException();
				return new JSONData(word, JSONData.Kind.Number);
			}

			private string ReadString(ref int p)
			{
				if (m_text[p] != '"') throw new FormatException();
				p++;
				var sb = new StringBuilder();
				while (true)
				{
					char c = m_text[p++];
					if (c == '"') return sb.ToString();
					if (c != '\\') { sb.Append(c); continue; }
					c = m_text[p++];
					switch (c)
					{
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u':
							if (p + 4 > m_text.Length) throw new FormatException();
							sb.Append((char)int.Parse(m_text.Substring(p, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
							p += 4;
							break;
						case '"': case '\\': case '/': sb.Append(c); break;
						default: throw new FormatException();
					}
				}
			}
		}
	}

	/// <summary>
	/// Count is not overridden, so an object always reports 0 here. SimpleJSON's JSONClass returns
	/// its number of keys.
	/// </summary>
	public class JSONClass : JSONNode
	{
		private readonly OrderedDictionary<string, JSONNode> m_dict = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get { JSONNode n; return key != null && m_dict.TryGetValue(key, out n) ? n : new JSONLazyCreator(this, key, -1); }
			set { Add(key, value); }
		}
		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < m_dict.Count ? m_dict.GetAt(index).Value : new JSONLazyCreator(this, null, index); }
			set { if (index >= 0 && index < m_dict.Count) m_dict.SetAt(index, Stored(value)); else Add(null, value); }
		}
		// Sets or overwrites; a null key gets a fresh unique one.
		public override void Add(string key, JSONNode item) { m_dict[key ?? Guid.NewGuid().ToString()] = Stored(item); }
		// Enumerates KeyValuePair<string, JSONNode>.
		public override IEnumerator GetEnumerator() { return m_dict.GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (var kv in m_dict)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, kv.Key);
				sb.Append(':');
				kv.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> m_list = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < m_list.Count ? m_list[index] : new JSONLazyCreator(this, null, index); }
			set { if (index >= 0 && index < m_list.Count) m_list[index] = Stored(value); else m_list.Add(Stored(value)); }
		}
		public override int Count { get { return m_list.Count; } }
		public override void Add(string key, JSONNode item) { m_list.Add(Stored(item)); }
		// Enumerates the JSONNode elements.
		public override IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				m_list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONData : JSONNode
	{
		internal enum Kind { String, Number, Bool, Null }
		private string m_value;
		internal Kind m_kind;

		internal JSONData(string value, Kind kind) { m_value = value; m_kind = kind; }
		public JSONData(string value) : this(value ?? "", Kind.String) { }
		public JSONData(int value) : this(value.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(bool value) : this(value ? "true" : "false", Kind.Bool) { }
		internal static JSONData Null() { return new JSONData("", Kind.Null); }

		public override string Value { get { return m_value; } set { m_value = value ?? ""; m_kind = Kind.String; } }

		internal override void Write(StringBuilder sb)
		{
			// Numbers, booleans and null are written bare here. SimpleJSON's JSONData writes every
			// value as a quoted string.
			if (m_kind == Kind.String) WriteString(sb, m_value);
			else sb.Append(m_kind == Kind.Null ? "null" : m_value);
		}
	}

	// Stands for a missing key/index; writing through it creates the node and attaches it to its parent.
	internal class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode m_parent;
		private readonly string m_key;
		private readonly int m_index;
		internal JSONNode m_real;

		public JSONLazyCreator(JSONNode parent, string key, int index) { m_parent = parent; m_key = key; m_index = index; }

		private T Make<T>(T node) where T : JSONNode
		{
			m_real = node;
			if (m_parent is null) return node;
			if (m_key != null) m_parent[m_key] = node; else m_parent[m_index] = node;
			return node;
		}
		private JSONNode Real<T>() where T : JSONNode, new() { return m_real ?? Make(new T()); }

		public override JSONNode this[string key]
		{
			get { return m_real is null ? new JSONLazyCreator(this, key, -1) : m_real[key]; }
			set { Real<JSONClass>()[key] = value; }
		}
		public override JSONNode this[int index]
		{
			get { return m_real is null ? new JSONLazyCreator(this, null, index) : m_real[index]; }
			set { Real<JSONArray>()[index] = value; }
		}
		public override string Value
		{
			get { return m_real is null ? "" : m_real.Value; }
			set { if (m_real is null) Make(new JSONData(value)); else m_real.Value = value; }
		}
		public override IEnumerator GetEnumerator() { return m_real is null ? base.GetEnumerator() : m_real.GetEnumerator(); }
		public override void Add(string key, JSONNode item)
		{
			if (m_real is null) { if (key == null) Make(new JSONArray()); else Make(new JSONClass()); }
			m_real.Add(key, item);
		}
		public override JSONArray AsArray { get { return (m_real ?? Make(new JSONArray())).AsArray; } }

		internal override void Write(StringBuilder sb)
		{
			if (m_real is null) sb.Append("null"); else m_real.Write(sb);
		}
	}
}
