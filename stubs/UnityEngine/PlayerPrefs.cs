// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers PlayerPrefs: an int/string store kept in memory, and in the file Host.PrefsFile when the player sets one
// (one line a key: "i<TAB>key<TAB>value" or "s<TAB>key<TAB>value", with \\, \t, \n, \r escaped).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;

		PlayerPrefs() { }

		public static bool HasKey(string key) { return Store().ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Store().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Store().TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Store()[key] = value;
			// Here every change rewrites the whole file at once. Unity keeps changes in memory and
			// writes them on quit or on PlayerPrefs.Save.
			Save();
		}

		public static void SetString(string key, string value)
		{
			Store()[key] = value ?? "";
			Save();
		}

		public static void DeleteKey(string key)
		{
			if (Store().Remove(key)) Save();
		}

		internal static void Reset()
		{
			values = new Dictionary<string, object>();
			loadedFrom = null;
		}

		// the values, read from Host.PrefsFile at the first access after it was set
		static Dictionary<string, object> Store()
		{
			string file = Host.PrefsFile;
			if (file != loadedFrom)
			{
				loadedFrom = file;
				values = new Dictionary<string, object>();
				if (file != null && File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Unescape(parts[1]);
						int i;
						if (parts[0] == "i" && int.TryParse(parts[2], out i)) values[key] = i;
						else if (parts[0] == "s") values[key] = Unescape(parts[2]);
					}
				}
			}
			return values;
		}

		static void Save()
		{
			if (loadedFrom == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values)
			{
				if (kv.Value is int) sb.Append("i\t").Append(Escape(kv.Key)).Append('\t').Append(((int)kv.Value).ToString(System.Globalization.CultureInfo.InvariantCulture));
				else sb.Append("s\t").Append(Escape(kv.Key)).Append('\t').Append(Escape((string)kv.Value));
				sb.Append('\n');
			}
			File.WriteAllText(loadedFrom, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
