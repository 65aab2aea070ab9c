// Stand-in for Unity's UnityEngine.PlayerPrefs: int and string preferences kept in a file under Application.persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, JsonElement>();
				try
				{
					if (File.Exists(FilePath))
					{
						values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
					}
				}
				catch (JsonException e)
				{
					Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message);
				}
				return values;
			}
		}

		internal static void Reset() { values = null; }

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Each change is written to the file at once, unlike Unity, which keeps changes in
			// memory until Save is called or the application quits.
			Save();
		}

		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static void SetInt(string key, int value) { Set(key, value); }

		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			int v;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}
}
