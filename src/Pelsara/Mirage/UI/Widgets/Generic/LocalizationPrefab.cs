/*
 * Lets code set the localization key of a TMProLocalization at run time from a plain string.
 */
using Pelsara.Framework.Localization.UI;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class LocalizationPrefab : MonoBehaviour
    {
		[SerializeField]
		private TMProLocalization localization;

		public void SetKey(string key)
		{
			localization.Key = new LocalizationKey(key);
		}
	}
}
