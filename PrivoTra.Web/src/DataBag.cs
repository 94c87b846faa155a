using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Text;

namespace PrivoTra.Web
{
	/// <summary>
	/// Holds three string maps: styles (0), attributes (1) and custom data (2). It parses its
	/// serialized Data on first access and rebuilds Data only after a change.
	/// </summary>
	internal class DataBag
	{
		private Dictionary<string,string>[] maps;
		private string data;

		public bool SerializeScript;

		private void checkMaps()
		{
			if (maps != null) return;

			maps = new Dictionary<string, string>[3];
			if (!string.IsNullOrEmpty(data))
			{
				if (SerializeScript)
				{
					checkCode();
				}
				else
				{
					int i = 0;
					// Plain format: each map in order, ended by '<'. Styles look like "k:v;",
					// attributes like k="v" separated by spaces, and data like "k=v;".
					checkMaps(ref maps[0], ref i, ';', ':');
					checkMaps(ref maps[1], ref i, '"', '=');
					checkMaps(ref maps[2], ref i, ';', '=');
				}
			}
		}

		private void checkMaps(ref Dictionary<string, string> map, ref int i, char divV, char div)
		{
			// Assumes well-formed data that ends with three '<' markers; otherwise IndexOf returns
			// -1 and Substring throws.
			while (data[i] != '<')
			{
				if (map == null) map = new Dictionary<string, string>();
				int j = data.IndexOf(div, i);
				string key = data.Substring(i, j - i);
				j++;
				// Attribute values begin after '="', so the opening quote is skipped as well.
				if (divV == '"') j++;
				int k = data.IndexOf(divV, j);
				string value = data.Substring(j, k - j);
				map[key] = value;
				i = k + 1;
				if (i < data.Length && data[i] == ' ') i++;
			}
			i++;
		}

		private static bool SubWith(string s, string sub, int pos)
		{
			if (pos + sub.Length > s.Length) return false;
			return s.Substring(pos, sub.Length) == sub;
		}

		private void checkCode()
		{
			removeSpaces();
			// Skips the fixed "function(goc,e){" header that BuildScript writes.
			int i = 16; //("function(goc,e){".Length)
			while (data[i] != '}')
			{
				if (SubWith(data, "e.style.", i))
				{
					i += 8;
					string style = data.Substring(i, data.IndexOf('=', i) - i);
					i += style.Length + 2;
					int j = style.Length;
					while (--j >= 0)
						if (char.IsUpper(style, j)) style = style.Substring(0, j) + '-' + char.ToLowerInvariant(style[j]) + style.Substring(j + 1);
					string value = data.Substring(i, data.IndexOf('"', i) - i);
					i += value.Length + 2;
					if (maps[0] == null) maps[0] = new Dictionary<string, string>();
					maps[0][style] = value;
				}
				else if (SubWith(data, "e.", i))
				{
					i += 2;
					string key = data.Substring(i, data.IndexOf('=', i) - i);
					i += key.Length + 2;
					string value = data.Substring(i, data.IndexOf('"', i) - i);
					i += value.Length + 2;
					if (key == "className") key = "class";
					if (maps[1] == null) maps[1] = new Dictionary<string, string>();
					maps[1][key] = value;
				}
				else if (SubWith(data, "goc.attachEvent(e,\"", i))
				{
					i += 19;
					string key = data.Substring(i, data.IndexOf('"', i) - i);
					i += key.Length + 2;
					// Skips the ",function(event){" that BuildScript writes after the event name.
					i += 16;
					string value = data.Substring(i, data.IndexOf("/*#*/});", i, StringComparison.Ordinal) - i);
					i += value.Length + 8;
					if (key == "className") key = "class";
					if (maps[1] == null) maps[1] = new Dictionary<string, string>();
					maps[1]["on" + key] = value;
				}
				else if (data[i] == '"')
				{
					i++;
					string key = data.Substring(i, data.IndexOf("\";\"", i, StringComparison.Ordinal) - i);
					i += key.Length + 3;
					string value = data.Substring(i, data.IndexOf('"', i) - i);
					i += value.Length + 2;
					if (maps[2] == null) maps[2] = new Dictionary<string, string>();
					maps[2][key] = value;
				}
				else
				{
					throw new InvalidOperationException();
				}
			}
		}
		private void removeSpaces()
		{
			var s = new StringBuilder(data);
			bool inChar = false;
			bool inString = false;
			bool inComment = false;
			// Removes the spaces and line breaks a browser may add to the function's text. Those
			// inside string literals and comments, and those between two word characters (as in
			// "return false"), belong to the values and stay. The text is read from its end.
			int i = s.Length;
			while (--i >= 0)
			{
				char c = s[i];
				switch (c)
				{
					case '\'':
						if (!inString && !inComment && (i == 0 || s[i - 1] != '\\')) inChar = !inChar;
						break;
					case '"':
						if (!inChar && !inComment && (i == 0 || s[i - 1] != '\\')) inString = !inString;
						break;
					case '/':
						if (!inChar && !inString && i > 0 && s[i - 1] == '*') inComment = true;
						break;
					case '*':
						if (inComment && i > 0 && s[i - 1] == '/') inComment = false;
						break;
					case '\r':
					case '\n':
					case ' ':
						if (!inChar && !inString && !inComment
							&& !(i > 0 && i + 1 < s.Length && isWordChar(s[i - 1]) && isWordChar(s[i + 1])))
							s.Remove(i, 1);
						break;
				}
			}
			if (s.Length != data.Length) data = s.ToString();
		}
		private static bool isWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '$';
		}

		private void checkData()
		{
			if (data != null) return;
			data = "";
			if (maps == null) return;

			var sb = new StringBuilder();
			if (SerializeScript)
			{
				BuildScript(sb);
				// Output no longer than "function(goc,e){}" counts as empty, and data stays "".
				if (sb.Length > 17) data = sb.ToString();
			}
			else
			{
				BuildData(sb, maps[0], ';', ':');
				BuildData(sb, maps[1], '"', '=');
				BuildData(sb, maps[2], ';', '=');
				// Only the three '<' markers means empty.
				if (sb.Length > 3) data = sb.ToString();
			}
		}

		private static void BuildData(StringBuilder sb, Dictionary<string, string> map, char divV, char div)
		{
			if (map != null)
			{
				bool first = true;
				foreach (KeyValuePair<string, string> pair in map)
				{
					if (first) first = false; else if (divV == '"') sb.Append(' ');
					sb.Append(pair.Key); sb.Append(div); if (divV == '"') sb.Append('"'); sb.Append(pair.Value); sb.Append(divV);
				}
			}
			sb.Append('<');
		}
		private void BuildScript(StringBuilder sb)
		{
			sb.Append("function(goc,e){");
			if (maps[0] != null)
			{
				foreach (KeyValuePair<string, string> pair in maps[0])
				{
					string style = pair.Key;
					int i;
					do
					{
						i = style.IndexOf('-');
						if (i < 0) break;
						// Turns CSS dashes into camelCase for script; "border-top-width" becomes
						// "borderTopWidth".
						style = style.Substring(0, i) + char.ToUpperInvariant(style[i + 1]) + style.Substring(i + 2);
					}
					while (true);
					sb.Append("e.style.");
					sb.Append(style);
					sb.Append("=\"");
					sb.Append(pair.Value);
					sb.Append("\";");
				}
			}
			if (maps[1] != null)
			{
				foreach (KeyValuePair<string, string> pair in maps[1])
				{
					if (pair.Key.StartsWith("on", StringComparison.Ordinal))
					{
						sb.Append("goc.attachEvent(e,\"");
						sb.Append(pair.Key.Substring(2));
						sb.Append("\",function(event){");
						sb.Append(pair.Value);
						sb.Append("/*#*/});");
					}
					else
					{
						string key = pair.Key;
						if (key == "class") key = "className";
						sb.Append("e.");
						sb.Append(key);
						sb.Append("=\"");
						sb.Append(pair.Value);
						sb.Append("\";");
					}
				}
			}
			if (maps[2] != null)
			{
				foreach (KeyValuePair<string, string> pair in maps[2])
				{
					sb.Append('"');
					sb.Append(pair.Key);
					sb.Append("\";\"");
					sb.Append(pair.Value);
					sb.Append("\";");
				}
			}
			sb.Append('}');
		}


		public string GetValue(int idx, string key, string def)
		{
			checkMaps();
			string value;
			if (maps[idx] != null && maps[idx].TryGetValue(key, out value)) return value;
			return def;
		}
		public void SetValue(int idx, string key, string value)
		{
			checkMaps();
			// Any change clears data so that Data rebuilds it from the maps.
			data = null;
			if (maps[idx] == null) maps[idx] = new Dictionary<string, string>();
			maps[idx][key] = value;
		}
		public void ResetValue(int idx, string key)
		{
			checkMaps();
			data = null;
			if (maps[idx] != null) maps[idx].Remove(key);
		}

		public string Data
		{
			get
			{
				checkData();
				return data;
			}
			set
			{
				data = value;
				// Maps are parsed again from the new data only on next access.
				maps = null;
			}
		}
		public void AddAttributesToRender(HtmlTextWriter writer)
		{
			checkMaps();
			if (maps[1] != null)
				foreach (KeyValuePair<string, string> pair in maps[1])
					writer.AddAttribute(pair.Key, pair.Value, false);
			if (maps[0] != null)
				foreach (KeyValuePair<string, string> pair in maps[0])
					writer.AddStyleAttribute(pair.Key, pair.Value);
		}
		public void Reset()
		{
			maps = null;
			data = null;
		}
		public bool IsEmpty
		{
			get
			{
				if (maps == null) return string.IsNullOrEmpty(data);
				return (maps[0] == null || maps[0].Count == 0) && (maps[1] == null || maps[1].Count == 0) && (maps[2] == null || maps[2].Count == 0);
			}
		}

		public void CopyFrom(DataBag bag)
		{
			if (bag.IsEmpty) return;
			checkMaps();
			data = null;
			bag.checkMaps();
			for (int i = 0; i < maps.Length; i++)
				if (bag.maps[i] != null)
					foreach (KeyValuePair<string, string> pair in bag.maps[i])
					{
						if (maps[i] == null) maps[i] = new Dictionary<string, string>();
						maps[i][pair.Key] = pair.Value;
					}
		}

		/// <summary>
		/// Unlike CopyFrom, keys already present are kept.
		/// </summary>
		public void MergeFrom(DataBag bag)
		{
			if (bag.IsEmpty) return;
			checkMaps();
			data = null;
			bag.checkMaps();
			for (int i = 0; i < maps.Length; i++)
				if (bag.maps[i] != null)
					foreach (KeyValuePair<string, string> pair in bag.maps[i])
					{
						if (maps[i] == null) maps[i] = new Dictionary<string, string>();
						if (!maps[i].ContainsKey(pair.Key)) maps[i][pair.Key] = pair.Value;
					}
		}
	}
}
