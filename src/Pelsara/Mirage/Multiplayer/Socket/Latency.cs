/*
 * Shows the socket connection state every physics step: nothing while the client is inactive, the
 * text Connecting... without the wifi icon while connecting, and the icon plus the current latency
 * value once connected.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Primus;
using Pelsara.Primus.WebSocket;
using Promises;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.Multiplayer.Socket
{
	public class Latency : MonoBehaviour
	{
		[SerializeField]
		private Image wifi;

		[SerializeField]
		private Image wifiError;

		[SerializeField]
		private Text latency;

		private ServiceReference<GamePrimusClient> socketClient;

		private void Awake()
		{
			wifi.gameObject.SetActive(value: true);
			wifiError.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// When the client is active but neither connecting nor connected, no branch runs and the
		/// objects keep whatever state the previous step set.
		/// </summary>
		private void FixedUpdate()
		{
			if (!socketClient.Reference.IsClientActive)
			{
				wifi.gameObject.SetActive(value: false);
				latency.gameObject.SetActive(value: false);
			}
			else if (socketClient.Reference.IsConnecting)
			{
				wifi.gameObject.SetActive(value: false);
				latency.gameObject.SetActive(value: true);
				latency.text = "Connecting...";
			}
			else if (socketClient.Reference.IsConnected)
			{
				wifi.gameObject.SetActive(value: true);
				latency.gameObject.SetActive(value: true);
				latency.text = socketClient.Reference.Latency.ToString();
			}
		}
	}
}
