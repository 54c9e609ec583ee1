// Stand-in for UnityEngine.PlayerPrefs: a plain text file "PlayerPrefs.txt" in
// Application.persistentDataPath, one "type key=value" line each (type int, float or string;
// "\n" and "\\" escaped in strings), so a person can read, seed or edit it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		public static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, object> Values
		{
			get
			{
				// Unlike Unity, whose store does not follow Application.persistentDataPath, this
				// reloads from the file whenever that path changes, and values not yet saved are
				// lost.
				if (values == null || loadedFrom != FilePath) Load();
				return values;
			}
		}

		/// <summary>Forgets the values in memory; the next access reads the file again.</summary>
		public static void Reload()
		{
			values = null;
		}

		static void Load()
		{
			values = new Dictionary<string, object>();
			loadedFrom = FilePath;
			if (!File.Exists(loadedFrom)) return;
			foreach (string line in File.ReadAllLines(loadedFrom))
			{
				int space = line.IndexOf(' ');
				int eq = line.IndexOf('=');
				if (space < 0 || eq < space) continue;
				string type = line.Substring(0, space);
				string key = line.Substring(space + 1, eq - space - 1);
				string text = line.Substring(eq + 1);
				if (type == "int") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
				else if (type == "float") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
				else values[key] = System.Text.RegularExpressions.Regex.Replace(text, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);
			}
		}

		/// <summary>
		/// Only this call writes the file; Unity also writes its prefs when the application quits.
		/// </summary>
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var pair in Values)
			{
				if (pair.Value is int i) sb.Append("int ").Append(pair.Key).Append('=').Append(i.ToString(CultureInfo.InvariantCulture));
				else if (pair.Value is float f) sb.Append("float ").Append(pair.Key).Append('=').Append(f.ToString(CultureInfo.InvariantCulture));
				else sb.Append("string ").Append(pair.Key).Append('=').Append(((string)pair.Value).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
				sb.Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static int GetInt(string key) => Values.TryGetValue(key, out object v) && v is int i ? i : 0;

		public static float GetFloat(string key) => Values.TryGetValue(key, out object v) && v is float f ? f : 0f;

		public static string GetString(string key) => Values.TryGetValue(key, out object v) && v is string s ? s : string.Empty;

		public static void SetInt(string key, int value) => Values[key] = value;

		public static void SetFloat(string key, float value) => Values[key] = value;

		public static void SetString(string key, string value) => Values[key] = value;
	}
}
