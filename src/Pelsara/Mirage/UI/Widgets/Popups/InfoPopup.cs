/*
 * InfoPopup shows a popup from a Data object: a localized title, a verbatim message, up to two
 * optional action buttons and an optional close button, and sends clicks back to the callbacks
 * stored in that Data. Awake attaches the click listeners once, and every handler reads
 * displayedData when the click happens, so Display needs to run before any click or back press.
 * The same popup can be reused by calling Display again. A back press picks the close action
 * first, then button 2, then button 1.
 */
namespace Pelsara.Mirage.UI.Widgets.Popups
{
	using Framework.Core.ServiceLocator;
	using Framework.Localization;
	using Pelsara.Mirage.UI.Widgets.Buttons;
	using Pelsara.Mirage.UI.Widgets.Windows;
	using System;
	using TMPro;
	using UnityEngine;

	public class InfoPopup : MonoBehaviour, IOnBackButtonPressed
	{
		#region InnerTypes

		/// <summary>
		/// Set only by its constructor and then read by Display, the click handlers and
		/// OnBackButtonPressed.
		/// </summary>
		public class Data
		{
			#region Constructors

			public Data(
				string title,
				string message,
				ButtonData button1 = null,
				ButtonData button2 = null,
				Action closeCallback = null)
			{
				this.Title = title;
				this.Message = message;
				this.Button1 = button1;
				this.Button2 = button2;
				// The close button's visibility is derived from the callback, so passing no
				// callback hides the close button and makes a back press fall through to the
				// action buttons.
				this.ShowCloseButton = closeCallback != null;
				this.CloseCallback = closeCallback;
			}

			#endregion

			#region Properties

			public string Title { get; private set; }
			public string Message { get; private set; }
			public ButtonData Button1 { get; private set; }
			public ButtonData Button2 { get; private set; }
			public ButtonData Button3 { get; private set; }
			public bool ShowCloseButton { get; private set; }
			public Action CloseCallback { get; private set; }

			#endregion
		}

		#endregion

		#region Fields

		[SerializeField] private TextMeshProUGUI messageText;
		[SerializeField] private PopupWindowSubPrefab popupWindow;
		[SerializeField] private TextButtonSubPrefab button1;
		[SerializeField] private TextButtonSubPrefab button2;

		private Data displayedData;
		private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

		#endregion

		#region MonoBehaviour

		/// <summary>
		/// The listeners never change after this point; which callback runs is decided at click
		/// time from the Data last passed to Display.
		/// </summary>
		private void Awake()
		{
			popupWindow.Instance.CloseButton.onClick.AddListener(OnCloseButtonClick);
			button1.Instance.Button.onClick.AddListener(OnButton1Click);
			button2.Instance.Button.onClick.AddListener(OnButton2Click);
		}

		#endregion

		#region Listeners

		private void OnCloseButtonClick()
		{
			// Display shows the close button only when ShowCloseButton is true, and
			// OnBackButtonPressed checks the same flag, so this runs only when a close callback
			// was given.
			displayedData.CloseCallback.Dispatch();
		}

		private void OnButton1Click()
		{
			// A click on a button whose Data entry is null does nothing.
			if(this.displayedData.Button1 != null)
			{
				this.displayedData.Button1.Callback.Dispatch();
			}
		}

		private void OnButton2Click()
		{
			if(this.displayedData.Button2 != null)
			{
				this.displayedData.Button2.Callback.Dispatch();
			}
		}

		private void OnButton3Click()
		{
			if(this.displayedData.Button3 != null)
			{
				this.displayedData.Button3.Callback.Dispatch();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Display stores the data first, because the click handlers read displayedData rather than
		/// their own copy of it.
		/// </summary>
		public void Display(Data data)
		{
			displayedData = data;

			// The title is always treated as a localization key, while the message is written
			// exactly as given.
			popupWindow.Instance.SetText(this.localization.Reference.GetString(data.Title));
			messageText.text = data.Message;
			popupWindow.Instance.CloseButton.gameObject.SetActive(data.ShowCloseButton);

			// Each button's visibility follows whether its data exists, and the label and image
			// are only rewritten when it does, so a hidden button keeps the text it showed before.
			this.button1.gameObject.SetActive(this.displayedData.Button1 != null);
			if(data.Button1 != null)
			{
				// The label is passed through localization only when Localize is set; otherwise
				// the raw label string is shown.
				this.button1.Instance.SetText(this.displayedData.Button1.Localize ? localization.Reference.GetString(data.Button1.Label) : data.Button1.Label);
				this.button1.Instance.SetImage(this.displayedData.Button1.Image);
			}

			this.button2.gameObject.SetActive(this.displayedData.Button2 != null);
			if(data.Button2 != null)
			{
				this.button2.Instance.SetText(this.displayedData.Button2.Localize ? localization.Reference.GetString(data.Button2.Label) : data.Button2.Label);
				this.button2.Instance.SetImage(this.displayedData.Button2.Image);
			}
		}

		/// <summary>
		/// The check on activeInHierarchy skips a button that Display hid or that sits under an
		/// inactive parent; if no case matches, the back press does nothing.
		/// </summary>
		public void OnBackButtonPressed()
		{
			if(this.displayedData.ShowCloseButton)
			{
				this.OnCloseButtonClick();
			}
			else if(this.displayedData.Button2 != null &&
				this.button2.Instance.gameObject.activeInHierarchy)
			{
				this.OnButton2Click();
			}
			else if(this.displayedData.Button1 != null &&
				this.button1.Instance.gameObject.activeInHierarchy)
			{
				this.OnButton1Click();
			}
		}

		#endregion
	}
}
