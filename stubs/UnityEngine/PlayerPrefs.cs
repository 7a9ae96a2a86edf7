// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings kept in the file playerprefs.json under persistentDataPath, written on Save and on quit.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Reload();
				return values;
			}
		}

		// Each entry is stored as {"i": n}, {"f": x} or {"s": "text"}.
		internal static void Reload()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						foreach (JsonProperty v in p.Value.EnumerateObject())
						{
							if (v.Name == "i") values[p.Name] = v.Value.GetInt32();
							else if (v.Name == "f") values[p.Name] = v.Value.GetSingle();
							else values[p.Name] = v.Value.GetString();
						}
					}
				}
			}
			catch (JsonException e)
			{
				Debug.LogError("PlayerPrefs: unreadable " + FilePath + ": " + e.Message);
			}
		}

		public static void Save()
		{
			Dictionary<string, Dictionary<string, object>> file = new Dictionary<string, Dictionary<string, object>>();
			foreach (KeyValuePair<string, object> p in Values)
			{
				string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				file[p.Key] = new Dictionary<string, object> { { kind, p.Value } };
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
	}
}
