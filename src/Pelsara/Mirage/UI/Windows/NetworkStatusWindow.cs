/*
 * Shows the socket client's status on screen by polling it every half second once the game scene
 * starts. Each poll first updates the time spent not connected and the count of lost connections,
 * then sets the connected, disconnected and connecting indicators and the latency text. The
 * polling routine lives until this object is destroyed.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Data;
using Pelsara.Framework.Routines;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.Multiplayer.Socket;

namespace Pelsara.Mirage.UI.Windows
{
    public class NetworkStatusWindow : MonoBehaviour, IOnGameSceneStart
    {
        [SerializeField] private GameObject connected;
        [SerializeField] private GameObject disconnected;
        [SerializeField] private GameObject connecting;
        [SerializeField] private Text disconnectionTimeText;
        /// <summary>
        /// This is not measured time: it grows by UPDATE_DELAY on each poll that finds the client
        /// not connected or connecting, so four such polls give 2.
        /// </summary>
        private float disconnectionTime = 0f;
        [SerializeField] private Text disconnectionCountText;
        private int disconnectionCount = 0;
        [SerializeField] private Text latencyText;

        private readonly ServiceReference<GamePrimusClient> socketClient;
        private Routine updateStatusRoutine;

        /// <summary>
        /// Connection state from the previous poll. It starts true, so finding the client
        /// disconnected on the first poll already counts as one loss.
        /// </summary>
        private bool connection = true;

        private const float UPDATE_DELAY = 0.5f;

        public void OnGameSceneStart()
        {
            // All indicators stay hidden until the first poll decides which to show.
            connected.SetActive(false);
            disconnected.SetActive(false);
            connecting.SetActive(false);
            updateStatusRoutine = Routine.Start(UpdateStatusEnumerator());
        }

        private void UpdateStatus()
        {
            // An inactive client hides every indicator and leaves the latency text at its last
            // value.
            if (!socketClient.Reference.IsClientActive)
            {
                connected.SetActive(false);
                disconnected.SetActive(false);
                connecting.SetActive(false);
            }
            else
            {
                // Connected and disconnected are always opposite, while connecting is set on its
                // own and can show next to either of them.
                connected.SetActive(socketClient.Reference.IsConnected);
                disconnected.SetActive(!socketClient.Reference.IsConnected);
                connecting.SetActive(socketClient.Reference.IsConnecting);
                latencyText.text = socketClient.Reference.Latency.ToString();
            }
        }

        private IEnumerator UpdateStatusEnumerator()
        {
            while (true)
            {
                disconnectionTime += !socketClient.Reference.IsConnected || socketClient.Reference.IsConnecting ? UPDATE_DELAY : 0;
                disconnectionTimeText.text = disconnectionTime.ToString();

                // A loss is counted only on a change from connected to not connected, so a long
                // outage counts once, however many polls it spans.
                if (!connection && socketClient.Reference.IsConnected)
                {
                    connection = true;
                }
                else if (connection && !socketClient.Reference.IsConnected)
                {
                    connection = false;
                    disconnectionCount++;
                }
                disconnectionCountText.text = disconnectionCount.ToString();

                UpdateStatus();
                yield return new WaitForRealSeconds(UPDATE_DELAY);
            }
        }

        private void OnDestroy()
        {
            // Stopping the routine keeps it from writing to UI that has been destroyed.
            if (updateStatusRoutine != null)
            {
                updateStatusRoutine.Stop();
            }

            updateStatusRoutine = null;
        }
    }
}
