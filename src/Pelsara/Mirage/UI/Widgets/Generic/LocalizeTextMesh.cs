/*
 * Fills a world-space TextMeshPro with the localized text of a serialized key every time the
 * object is enabled.
 */
using Pelsara.Framework.Localization.UI;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class LocalizeTextMesh : MonoBehaviour
	{
		[SerializeField]
		private TextMeshPro textMesh;

		[SerializeField]
		private string keyString;

		private LocalizationKey key;

		private void Awake()
		{
			// Awake runs before the first OnEnable, so the key is built before OnEnable first uses
			// it.
			key = new LocalizationKey(keyString);
		}

		private void OnEnable()
		{
			textMesh.text = key.Localize();
		}
	}
}
