// Stand-in for the PreviewLabs.PlayerPrefs plugin (outside library): typed key/value store kept in PlayerPrefs.txt under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		public const string FileName = "PlayerPrefs.txt";

		// Values are boxed string, int or float; the type letter in the file is s, i or f.
		static Dictionary<string, object> values;
		static string loadedFrom;

		// Loaded on first access, and again whenever persistentDataPath has changed since
		// (so each test's own data folder is read afresh).
		static Dictionary<string, object> Values
		{
			get {
				string path = FilePath;
				if (values == null || path != loadedFrom) {
					values = Read(path);
					loadedFrom = path;
				}
				return values;
			}
		}

		static string FilePath
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, FileName); }
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? string.Empty;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		// Writes every key to the file, one "key<TAB>type<TAB>value" line each.
		public static void Flush()
		{
			Dictionary<string, object> all = Values;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in all) {
				string type, text;
				if (kv.Value is int) {
					type = "i";
					text = ((int)kv.Value).ToString(CultureInfo.InvariantCulture);
				} else if (kv.Value is float) {
					type = "f";
					text = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
				} else {
					type = "s";
					text = (string)kv.Value;
				}
				sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(text)).Append('\n');
			}
			string path = loadedFrom;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
		}

		static Dictionary<string, object> Read(string path)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (!File.Exists(path)) {
				return result;
			}
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) {
					continue;
				}
				string key = Unescape(parts[0]);
				string text = Unescape(parts[2]);
				switch (parts[1]) {
				case "i":
					int i;
					if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) {
						result[key] = i;
					}
					break;
				case "f":
					float f;
					if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
						result[key] = f;
					}
					break;
				case "s":
					result[key] = text;
					break;
				}
			}
			return result;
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
	}
}
