/*
 * Puts the player into matchmaking when the window is shown and keeps the search alive. It
 * registers a one-shot match-start listener, then sends the start request. When the server reports
 * a cancellation while the window is still active, it searches again. The startMatchmakingCalled
 * flag blocks a second registration until a match start, a cancellation or an error clears it. The
 * cancel and back buttons send a cancel request and return to the main menu, and the screen is
 * kept awake during the search.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.UI.Widgets.Buttons;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Matchmaking
{
    public class MatchmakingWindow : Window, IOnWindowShow, IOnWindowInitialized, IOnBackButtonPressed
    {
        [SerializeField]
        private Button cancelButton;

        private ServiceReference<GamePrimusClient> socketClient;
        private ServiceReference<IGameService> gameService;
        private ServiceReference<MultiplayerService> multiplayerService;
        private ServiceReference<KongAnalyticsService> analyticsService;
        private ServiceReference<ILocalizationService> localizationService;
        /// <summary>
        /// Removes the pending match-start listener. ListenOnce fills it through its out parameter,
        /// and it is dispatched before a new listener is registered and when matchmaking is
        /// cancelled.
        /// </summary>
        private Action cancelStartMatchListenerCallback;
        private bool startMatchmakingCalled;
        
        public void OnWindowInitialized(Window window)
        {
            cancelButton.onClick.AddListener(OnCancelClicked);
            multiplayerService.Reference.GetListener<ReceiveMatchmakingCancelledListener>().AddCallback(OnMatchmakingCancelled);
        }

        public void OnBackButtonPressed()
        {
            // Invokes the cancel button's click event, so the back button runs every listener
            // attached to that button.
            cancelButton.onClick.Invoke();
        }

        public void OnWindowShow()
        {
            // The main menu restores the system setting when it is shown again.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            StartMatchmaking();
        }

        private void OnCancelClicked()
        {
            CancelMatchmaking();
            windowService.Reference.Open(WindowID.MainMenuWindow);
        }

        private void StartMatchmaking()
        {
            // Stops a repeated show or retry from registering a second listener and sending a
            // second start request while a search is already running.
            if (startMatchmakingCalled)
            {
                Debug.LogFormat("<color=#ff8000>{0}</color>", "DONT START MATCHMAKING, PREVENTING DOUBLE REGISTER");
                return;
            }
            startMatchmakingCalled = true;
            // Drops any leftover match-start listener before a new one is registered.
            cancelStartMatchListenerCallback.Dispatch();
            multiplayerService.Reference.ListenOnce<MatchStartListener, MatchStartData>(
                (MatchStartData matchStartData) =>
                {
                    StartGame(matchStartData);
                },
                (errorCode, errorMessage) => {
                    ShowMatchmakingError();
                },
                out cancelStartMatchListenerCallback);

            // Sent only after the listener is registered, so the listener is already in place when
            // the server answers.
            multiplayerService.Reference.SendStartMatchmaking();
            analyticsService.Reference.StartMatchmaking();
            Debug.LogFormat("<color=#ff8000>{0}</color>", "START MATCHMAKING");
        }

        private void StartGame(MatchStartData matchStartData)
        {
            startMatchmakingCalled = false;
            gameService.Reference.StartGame(matchStartData);
            
        }

        private void CancelMatchmaking()
        {
            multiplayerService.Reference.SendCancelMatchmaking();
            analyticsService.Reference.CancelMatchmaking();
        }

        private void OnMatchmakingCancelled()
        {
            startMatchmakingCalled = false;
            cancelStartMatchListenerCallback.Dispatch();
            Debug.LogFormat("<color=#ff8000>{0}</color>", "MATCHMAKING WAS CANCELLED");
            // Waits two frames, then restarts only if this window's object is still active. If the
            // player has left in the meantime, no new search starts.
            Routine.WaitForNumberOfFrames(2, () => {
                if (!gameObject.activeInHierarchy)
                {
                    Debug.LogFormat("<color=#ff8000>{0}</color>", "DONT START MATCHMAKING, OUDSIDE OF THE MATCHMAKING SCREEN");
                    return;
                }

                StartMatchmaking();
            });
        }

        private void ShowMatchmakingError()
        {
            startMatchmakingCalled = false;
            Debug.LogFormat("<color=#ff8000>{0}</color>", "MATCHMAKING FAILED");
            // The flag is cleared before the active check, so a later show can start matchmaking
            // again even when no popup appears.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            // Retry calls StartMatchmaking directly. Cancel goes through OnCancelClicked, which
            // sends the cancel request and opens the main menu.
            var retryButtonData = new ButtonData("generic_retry", StartMatchmaking);
            var cancelButtonData = new ButtonData("generic_cancel", OnCancelClicked);
            string body = localizationService.Reference.GetString("matchmaking_error");
            
            InfoPopupWindow.Show(string.Empty, body, retryButtonData, cancelButtonData, false);
        }
    }
}
