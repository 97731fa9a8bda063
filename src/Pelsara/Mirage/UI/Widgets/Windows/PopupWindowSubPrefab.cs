/*
 * PopupWindowSubPrefab applies the height, title and close-button state set in the inspector to
 * the PopupWindow as soon as it is instantiated.
 */
namespace Pelsara.Mirage.UI.Widgets.Windows
{
	using Pelsara.Framework.SubPrefab;
	using UnityEngine;

	public class PopupWindowSubPrefab : SubPrefab<PopupWindow>
	{
		[SerializeField] private float height = 1000;	
		[SerializeField] private string text = "TITLE";
		[SerializeField] private bool closeButtonActive = true;

		public override void OnInstantiate()
		{
			// InfoPopup.Display later overwrites both the title and the close-button visibility
			// set here.
			this.Instance.SetHeight(this.height);
			this.Instance.SetText(this.text);
			this.Instance.SetCloseButtonActive(this.closeButtonActive);
		}
	}
}
