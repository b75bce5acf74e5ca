// Stand-in for UnityEngine.PlayerPrefs: key/value preferences kept in memory and saved to one file.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Stand-in only: where the preferences are saved.
		public static string filePath = Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs.json");
		static Dictionary<string, string> loaded;

		// Values are stored as "i:5" or "s:text", so a key keeps its type.
		static Dictionary<string, string> values
		{
			get
			{
				if (loaded == null)
				{
					loaded = File.Exists(filePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath)) : new Dictionary<string, string>();
				}
				return loaded;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v;
			return values.TryGetValue(key, out v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return values.TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = "s:" + value;
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
		}

		public static void Save()
		{
			File.WriteAllText(filePath, JsonSerializer.Serialize(values));
		}

		internal static void Reset()
		{
			loaded = null;
		}
	}
}
