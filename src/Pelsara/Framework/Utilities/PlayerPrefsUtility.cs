using UnityEngine;

namespace Pelsara.Framework.Utilities
{
	/// <summary>
	/// Keeps arrays in the player prefs: the length under the key, each item under the key and its index.
	/// </summary>
	public static class PlayerPrefsUtility
	{
		public static void SetStringArray(string key, string[] values)
		{
			PlayerPrefs.SetInt(key, values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				PlayerPrefs.SetString(key + "_" + i, values[i]);
			}
		}

		public static string[] GetStringArray(string key)
		{
			string[] values = new string[PlayerPrefs.GetInt(key, 0)];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = PlayerPrefs.GetString(key + "_" + i, string.Empty);
			}
			return values;
		}
	}
}
