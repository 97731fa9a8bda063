/*
 * Once the sub-prefab instance exists, passes the serialized key to it so its text localizes.
 */
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class LocalizationSubPrefab : SubPrefab<LocalizationPrefab>
	{
		[SerializeField]
		private string key;

		public override void OnInstantiate()
		{
			Instance.SetKey(key);
		}
	}
}
