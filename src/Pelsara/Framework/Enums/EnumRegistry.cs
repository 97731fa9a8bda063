using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.Enums
{
	/// <summary>
	/// Finds the enum assets, which all lie in the Resources folder "Enums": one asset per enum with its guid and its items,
	/// each item an asset of its own (its name is its file's name, e.g. Enums/WindowIDs/MainMenuWindow).
	/// </summary>
	public static class EnumRegistry
	{
		private const string ResourceFolder = "Enums";

		private static List<ScriptableObject> enums;

		public static ScriptableObject GetEnum(string guid)
		{
			foreach (ScriptableObject asset in Enums)
			{
				if (((IEnumAsset)asset).Guid == guid)
				{
					return asset;
				}
			}
			return null;
		}

		internal static T FindEnum<T>() where T : ScriptableObject
		{
			foreach (ScriptableObject asset in Enums)
			{
				T found = asset as T;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private static List<ScriptableObject> Enums
		{
			get
			{
				if (enums == null)
				{
					enums = new List<ScriptableObject>();
					foreach (ScriptableObject asset in Resources.LoadAll<ScriptableObject>(ResourceFolder))
					{
						if (asset is IEnumAsset)
						{
							enums.Add(asset);
						}
					}
				}
				return enums;
			}
		}
	}
}
