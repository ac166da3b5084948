// Stand-in for UnityEngine.PlayerPrefs (Unity engine): keys kept in memory and written by Save() to
// PlayerPrefs.json under Application.persistentDataPath; read back on first use (and after Engine.Reset, like a restart).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		/// <summary>
		/// Setting s_values to null on Engine.Reset drops every value not yet written by Save();
		/// Unity, by contrast, also writes its preferences to disk when the application quits.
		/// </summary>
		static PlayerPrefs() { Engine.Resetting += () => s_values = null; }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					Dictionary<string, string[]> stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
					foreach (KeyValuePair<string, string[]> kv in stored)
						s_values[kv.Key] = kv.Value[0] == "int" ? int.Parse(kv.Value[1], CultureInfo.InvariantCulture)
							: kv.Value[0] == "float" ? float.Parse(kv.Value[1], CultureInfo.InvariantCulture) : (object)kv.Value[1];
				}
				return s_values;
			}
		}

		public static void Save()
		{
			Dictionary<string, string[]> stored = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> kv in Values)
				stored[kv.Key] = kv.Value is int i ? new[] { "int", i.ToString(CultureInfo.InvariantCulture) }
					: kv.Value is float f ? new[] { "float", f.ToString("R", CultureInfo.InvariantCulture) } : new[] { "string", (string)kv.Value };
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(stored));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static float GetFloat(string key) { return Values.TryGetValue(key, out object v) && v is float f ? f : 0f; }
		public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
	}
}
