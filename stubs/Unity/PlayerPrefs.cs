// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FileName = "PlayerPrefs.json";

		private static JObject values;
		private static string loadedFrom;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		private static JObject Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					loadedFrom = path;
					values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
				}
				return values;
			}
		}

		private static void Set(string key, JToken value)
		{
			Values[key] = value;
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, new JValue(value));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, new JValue((double)value));
		}

		public static void SetString(string key, string value)
		{
			Set(key, new JValue(value));
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			JToken token = Values[key];
			return token != null && token.Type == JTokenType.Integer ? token.Value<int>() : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			JToken token = Values[key];
			return token != null && token.Type == JTokenType.Float ? token.Value<float>() : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			JToken token = Values[key];
			return token != null && token.Type == JTokenType.String ? token.Value<string>() : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values[key] != null;
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			Values.RemoveAll();
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, Values.ToString(Formatting.Indented));
		}
	}
}
