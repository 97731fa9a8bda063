/*
 * A window that reports the socket connection state. On scene start it hooks the client's connect,
 * disconnect and reconnect-end events. A disconnect opens the window only if no connect arrives
 * within timeBeforeShow seconds. When reconnection attempts end, it shows a lost-connection popup
 * whose button shows a reconnecting message and asks the client to connect again.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization.UI;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.UI.Widgets.Popups;
using Pelsara.Primus;
using Primus;
using UnityEngine;
using Pelsara.Mirage.UI.Widgets.Buttons;

namespace Pelsara.Mirage.Network {
    public class NetworkStatus : Window, IOnGameSceneStart {
		[SerializeField]
		private float timeBeforeShow = 1f;
		[SerializeField]
		private InfoPopupSubprefab infoPopup;

		private LocalizationKey connectionLostMessage = new LocalizationKey("lost-connection-message");
		private LocalizationKey reconnectingMessage = new LocalizationKey("reconnecting-message");

		/// <summary>
		/// Starts true, so the first connect event does not close a window that was never opened.
		/// </summary>
		private bool connected = true;

		private ServiceReference<GamePrimusClient> socketClient;
		private float disconnectionTime;
		private int disconnectionCount;
		private Routine reconnectingRoutine;

		public void OnGameSceneStart () {
			this.infoPopup.Instance.gameObject.SetActive(false);

			this.socketClient.Reference.OnPrimusEvent(PrimusEventType.CONNECT, this.OnConnected);
			this.socketClient.Reference.OnPrimusEvent(PrimusEventType.DISCONNECT, this.OnDisconnected);
			this.socketClient.Reference.OnPrimusEvent(PrimusEventType.RECONNECT_END, this.OnFailedToReconnect);
		}

		private void OnConnected (PrimusEvent primusEvent) {
			// Cancels any pending open. With timeBeforeShow at 1 and a reconnect after 0.5
			// seconds, the window never appears.
			if (this.reconnectingRoutine != null) {
				this.reconnectingRoutine.Kill();
			}

			if (!this.connected) {
				this.Close();
			}

			this.infoPopup.Instance.gameObject.SetActive(false);

			this.connected = true;
		}

		private void OnDisconnected (PrimusEvent primusEvent) {
			// Repeated disconnect events are ignored, so only one delayed open is scheduled.
			if (!this.connected) return;

			this.connected = false;

			this.reconnectingRoutine = Routine.WaitForSeconds(this.timeBeforeShow, () => {
				if (!this.isActiveAndEnabled) {
					this.Open();
				}
			});
		}

		private void OnFailedToReconnect (PrimusEvent primusEvent) {
			var data = new InfoPopup.Data(string.Empty, this.connectionLostMessage.Localize(),
				new ButtonData("reconnect-button", this.OnReconnectClick));

			infoPopup.Instance.Display(data);
			infoPopup.Instance.gameObject.SetActive(true);

			// Opens immediately here, without the timeBeforeShow delay.
			if (!this.isActiveAndEnabled) {
				this.Open();
			}
		}

		private void OnReconnectClick () {
			var data = new InfoPopup.Data(string.Empty, this.reconnectingMessage.Localize());

			infoPopup.Instance.Display(data);
			infoPopup.Instance.gameObject.SetActive(true);

			this.socketClient.Reference.Connect();
		}
	}
}
