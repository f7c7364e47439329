// Plain stand-in for part of UnityEngine, written for this project: PlayerPrefs as one key/value
// store kept in a file (PLAYERPREFS_FILE, default playerprefs.txt in the working folder), written on
// each change so that a save survives a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Reads the file once, on first use, into one dictionary that every call then shares; Forget
	/// drops it, so the next call reads the file again.
	/// </summary>
	public static class PlayerPrefs
	{
		// key -> (kind, value): kind is 'i', 'f' or 's'; a value of another kind reads as missing.
		static Dictionary<string, KeyValuePair<char, string>> _store;

		static string FilePath {
			get {
				string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(p) ? "playerprefs.txt" : p;
			}
		}

		internal static void Forget()
		{
			_store = null;
		}

		static Dictionary<string, KeyValuePair<char, string>> Store {
			get {
				if (_store != null)
					return _store;
				_store = new Dictionary<string, KeyValuePair<char, string>>();
				if (File.Exists(FilePath)) {
					foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8)) {
						string[] parts = line.Split('\t');
						if (parts.Length == 3 && parts[0].Length == 1)
							_store[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
					}
				}
				return _store;
			}
		}

		static void Put(string key, char kind, string value)
		{
			Store[key] = new KeyValuePair<char, string>(kind, value);
			Save();
		}

		static string Get(string key, char kind)
		{
			KeyValuePair<char, string> v;
			if (Store.TryGetValue(key, out v) && v.Key == kind)
				return v.Value;
			return null;
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var pair in Store)
				sb.Append(pair.Value.Key).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.Value)).Append('\n');
			string path = FilePath;
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
			File.Move(tmp, path, true);
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value)
		{
			Put(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value)
		{
			Put(key, 's', value ?? "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key, 's');
			return v ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Store.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Store.Remove(key))
				Save();
		}

		public static void DeleteAll()
		{
			Store.Clear();
			Save();
		}
	}
}
