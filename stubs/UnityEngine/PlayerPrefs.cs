// Stands in for Unity's engine: UnityEngine.PlayerPrefs, kept in a file (Engine.PlayerPrefsPath),
// one entry a line: key, type letter (i, f, s) and value, tab-separated and escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _prefs;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (_prefs != null) return _prefs;
				_prefs = new Dictionary<string, object>();
				// Stored in a tab-separated file at Engine.PlayerPrefsPath rather than Unity's
				// per-platform store, such as the Windows registry.
				string path = Engine.PlayerPrefsPath;
				if (!File.Exists(path)) return _prefs;
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					string[] f = line.Split('\t');
					if (f.Length != 3) continue;
					string key = Unescape(f[0]), v = Unescape(f[2]);
					_prefs[key] = f[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : f[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
				return _prefs;
			}
		}

		internal static void Forget() { _prefs = null; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }

		/// <summary>
		/// Every change rewrites the whole file at once, while Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (KeyValuePair<string, object> e in Prefs)
			{
				string type = e.Value is int ? "i" : e.Value is float ? "f" : "s";
				sb.Append(Escape(e.Key)).Append('\t').Append(type).Append('\t').Append(Escape(Convert.ToString(e.Value, CultureInfo.InvariantCulture))).Append('\n');
			}
			string path = Engine.PlayerPrefsPath;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
