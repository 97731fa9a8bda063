/*
 * Attached to a window, it asks the server for queued player game info each time that window
 * shows. A routine waits 0.1 seconds, then for window focus, then for any running window tutorial
 * to finish. It registers a one-shot handler and sends the request. The reply opens an info popup
 * whose accept button shows the reward and then reopens the window. Hiding the window stops the
 * routine.
 */
using System;
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Mirage.UI.Windows.RewardDisplay;
using UnityEngine;

namespace Pelsara.Mirage.Network {
	public class PlayerGameInfoRequester : MonoBehaviour, IOnWindowHide, IOnWindowShow, IOnWindowInitialized {
		private ServiceReference<IWindowService> windowManager;
		private ServiceReference<ILocalizationService> localization;
		private ServiceReference<MultiplayerService> multiplayerService;

		private Window window;

		private Framework.Routines.Routine routine;

		public void OnWindowInitialized (Window window) {
			this.window = window;
		}

		public void OnWindowShow () {
			// Stops any earlier routine so repeated shows do not queue more than one request.
			this.routine.Kill();
			this.routine = Framework.Routines.Routine.Start(this.DoPlayerGameInfoRequest());
		}

		public void OnWindowHide () {
			this.routine.Kill();
		}

		private IEnumerator DoPlayerGameInfoRequest () {
			yield return new WaitForSeconds(0.1f);
			yield return window.WaitForFocus();

			//wait for tutorials to end
			var tutorialWindow = windowManager.Reference.GetWindow<TutorialWindow>();
			// Checks once per frame and keeps waiting while the selected tutorial is a
			// WindowTutorial.
			while (tutorialWindow.SelectedTutorial is UI.Windows.Tutorial.WindowTutorial && tutorialWindow.SelectedTutorial != null) {
				yield return null;
			}

			Action<string, UserDataUpdate> callback = null;
			callback = (context, data) => {
				var progressReward = new ProgressReward(data, false, false);
				progressReward.SetReturnToPreviousScreen(false);

				string acceptKey = nameof(LocalizationKeys.generic_accept);
				var buttonData = new ButtonData(acceptKey, () => {
					progressReward.Show().Then(() => this.window.Open());
				});

				string defaultMessage = localization.Reference.GetString("default_reward_queue_message");
				// Looks up the reply's context as the key, passing the default reward message as
				// the second argument.
				string finalMessage = localization.Reference.GetString(context, defaultMessage);
				InfoPopupWindow.Show(string.Empty, finalMessage, buttonData);

				// Removes itself after the first reply, so later game info messages fall through
				// to other callbacks or the listener's default.
				multiplayerService.Reference.GetListener<ReceivePlayerGameInfoListener>().RemoveCallback(callback);
			};

			// Registered before sending so the reply cannot arrive unhandled.
			multiplayerService.Reference.GetListener<ReceivePlayerGameInfoListener>().AddCallback(callback);
			multiplayerService.Reference.SendPlayerGameInfoRequest();
		}
	}
}
