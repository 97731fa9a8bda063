/*
 * PopupWindow is the frame of a popup: a close button, a sizable rect and an optional title field,
 * which PopupWindowSubPrefab and InfoPopup configure.
 */
namespace Pelsara.Mirage.UI.Widgets.Windows
{
	using UnityEngine;
	using UnityEngine.UI;

	public class PopupWindow : MonoBehaviour
	{
		[SerializeField] private Button closeButton;
		[SerializeField] private RectTransform windowRect;
		[SerializeField] private Text textField;

		public Button CloseButton
		{
			get
			{
				// If no close button was assigned, the first Button found among the children is
				// used and cached.
				if(this.closeButton == null)
				{
					this.closeButton = this.GetComponentInChildren<Button>();
				}

				return this.closeButton;
			}
		}

		public void SetHeight(float height)
		{
			// Only the height comes from the caller; the horizontal size delta is always fixed at
			// -40.
			this.windowRect.sizeDelta = new Vector2(-40, height);
		}

		public void SetText(string text)
		{
			// Without a title field, the text is silently dropped.
			if(this.textField != null)
			{
				this.textField.text = text;
			}
		}

		public void SetCloseButtonActive(bool activate)
		{
			this.CloseButton.gameObject.SetActive(activate);
		}
	}
}
