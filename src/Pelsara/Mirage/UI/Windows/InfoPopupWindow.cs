/*
 * Shows info popups one at a time through a queue on the InfoPopupWindow fetched from the window
 * service. Every static helper funnels into the static Show, which wraps each button so that
 * pressing it runs its callback and then closes the window. The instance Show queues the data and
 * displays it at once only if nothing is showing. When the window is hidden, the next queued item
 * appears 0.3 s later, and the flag clears once the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.UI.Widgets.Buttons;
using System;

namespace Pelsara.Mirage.UI.Windows
{
	using Data = Pelsara.Mirage.UI.Widgets.Popups.InfoPopup.Data;

	public class InfoPopupWindow : Window, IOnWindowHidden
	{
		#region Variables

		private const string CONFIRM_LABEL = "generic_confirm";
		private const string ACCEPT_LABEL = "generic_accept";
		private const string CANCEL_LABEL = "generic_cancel";
		private const string DISCARD_LABEL = "generic_discard";

		[SerializeField]
		private InfoPopupSubprefab infoPopup = null;

		private Queue<Data> displayDataQueue = new Queue<Data>();
		private Routine showNextPopupRoutine;
		private bool isShowingData;

		#endregion

		#region Public Methods
		public static void ShowMessage(string title, string message)
		{
			Show(title, message, closeButton: true);
		}

		public static void ShowBlockingMessage(string title, string message)
		{
			Show(title, message, closeButton: false);
		}

		public static void ShowConfirmOrClose(string title, string message, Action confirmCallback = null)
		{
			Show(title, message, new ButtonData(CONFIRM_LABEL, confirmCallback), closeButton: true);
		}

		public static void ShowButtonOrClose(string title, string message, ButtonData button1)
		{
			Show(title, message, button1, closeButton: true);
		}

		public static void ShowConfirmOrCancel(string title, string message, Action confirmCallback, Action cancelCallback)
		{
			Show(title, message, new ButtonData(CONFIRM_LABEL, confirmCallback), new ButtonData(CANCEL_LABEL, cancelCallback), closeButton: false);
		}

		public static void ShowAcceptOrDiscard(string title, string message, Action confirmCallback, Action dicardCallback)
		{
			Show(title, message, new ButtonData(ACCEPT_LABEL, confirmCallback), new ButtonData(DISCARD_LABEL, dicardCallback), closeButton: true);
		}

		public static void Show(string title, string message, ButtonData button1 = null, ButtonData button2 = null, bool closeButton = false)
		{
			IWindowService service = ServiceLocator.Instance.GetService<IWindowService>(required: true);
			InfoPopupWindow window = service.GetWindow<InfoPopupWindow>();

			// A null button stays null. Otherwise a copy keeps its label, image and Localize flag
			// but swaps in a callback that closes the popup after the original runs.
			ButtonData buttonData1 = button1 == null ? button1 : new ButtonData(button1.Label, button1.Image, () =>
			{
				button1.Callback.Dispatch();
				window.Close();
			}, button1.Localize);

			ButtonData buttonData2 = button2 == null ? button2 : new ButtonData(button2.Label, button2.Image, () =>
			{
				button2.Callback.Dispatch();
				window.Close();
			}, button2.Localize);

			// Passed on only when closeButton is true; a blocking message sends a null close
			// callback.
			Action withCloseButtonCallback = () => window.Close();

			window.Show(new Data(title, message, buttonData1, buttonData2, closeButton ? withCloseButtonCallback : null));
		}

		public static void Hide()
		{
			ServiceReference<IWindowService> service = new ServiceReference<IWindowService>();
			InfoPopupWindow window = service.Reference.GetWindow<InfoPopupWindow>();
			// Queued messages are not cleared here.
			window.Close();
		}

       
        #endregion

        #region Private Methods

        private void Show(Data data)
        {
            displayDataQueue.Enqueue(data);

            // Example: three calls while idle show the first at once and queue two. Each hide then
            // brings up the next after 0.3 s until the queue is empty.
            if (!isShowingData)
			{
				isShowingData = true;
				Display(displayDataQueue.Dequeue());
			}
		}
        
        private void Display(Data data)
		{
			infoPopup.Instance.Display(data);
			Open();
		}

		private void StartShowNextDataRoutine()
		{
			if (displayDataQueue.Count == 0)
			{
				isShowingData = false;
				return;
			}

			// Stops any earlier pending wait, so two delays cannot both dequeue.
			if (showNextPopupRoutine != null)
			{
				showNextPopupRoutine.Stop();
			}

			showNextPopupRoutine = Routine.Start(showNextPopupEnumerator());
		}

		private IEnumerator showNextPopupEnumerator()
		{
			yield return new WaitForSeconds(0.3f);
			Display(displayDataQueue.Dequeue());
		}
		#endregion

		public void OnWindowHidden()
		{
			StartShowNextDataRoutine();
		}


    }
}
