// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in memory and in the file
// EngineHost.PlayerPrefsFile (JSON), read on first use and written on every change and on Save(),
// so values last between runs.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		// Values are stored with their kind: "i:5", "f:0.5", "s:text".
		static Dictionary<string, string> Prefs
		{
			get
			{
				string file = Path.GetFullPath(EngineHost.PlayerPrefsFile);
				if (prefs == null || loadedFrom != file)
				{
					loadedFrom = file;
					prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : null;
					prefs = prefs ?? new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		internal static void Unload() { prefs = null; }

		static string Get(string key, char kind)
		{
			string v;
			return Prefs.TryGetValue(key, out v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;
		}

		static void Set(string key, string value)
		{
			Prefs[key] = value;
			// Every set, and every DeleteKey that removes a key, writes the whole file at once in
			// this stub; Unity keeps changes in memory until Save is called or the application
			// quits.
			Save();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, 'i');
			return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, 'f');
			return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }

		public static string GetString(string key) { return Get(key, 's') ?? ""; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }

		public static void DeleteKey(string key)
		{
			if (Prefs.Remove(key))
				Save();
		}

		public static void Save()
		{
			File.WriteAllText(Path.GetFullPath(EngineHost.PlayerPrefsFile), JsonSerializer.Serialize(Prefs));
		}
	}
}
