/*
 * Runs the client side of a match against the server. It starts a singleplayer match or accepts a
 * match-start message, then stores the match state, options, board and active player and drives
 * the game state machine. It loads the board environment before replaying the opening game
 * results. Playing a card, recycling a card, ending the turn and forfeiting are each sent as a
 * match message with a turn expiry time, and an unknown-match error sends the user back to the
 * menu. Match results are replayed through the result queue; a reward message waits for that queue
 * to finish, then resets the service and shows a win or lose reward.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Exceptions;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.StateMachine.Game;
using Pelsara.Mirage.Timers;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Mirage.UI.Windows.RewardDisplay;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.Client {
	public class RemoteGameService : IGameService {
		
		public event Action OnGameInitializedEvent;
		public event Action OnGameLoadedEvent;
		public event Action OnGameTerminatedEvent;
		public event Action OnLocalPlayerEndTurnEvent;

		public GameResultQueue GameResultQueue => gameResultQueue;
		public GameBoard GameBoard => gameBoard;
		public Options Options => options;
		public MatchState MatchState {
			get { return matchState; }
			set { matchState = value; }
		}
		
		/// <summary>
		/// Match ID sent with every gameplay message; it reads matchState, so it is only usable
		/// after StartGame has stored the match state.
		/// </summary>
		private string currentMatchId => matchState.MatchID;
		/// <summary>
		/// Each player property looks up the client model by the ID stored in the match state.
		/// ActivePlayer instead uses activePlayerId, which TurnStarted results keep current.
		/// </summary>
		public Player LocalPlayer => ClientModel<Player>.FromId(matchState.LocalPlayer.Id);
		public Player RemotePlayer => ClientModel<Player>.FromId(matchState.RemotePlayer.Id);
		public Player BottomPlayer => ClientModel<Player>.FromId(matchState.BottomPlayer.Id);
		public Player TopPlayer => ClientModel<Player>.FromId(matchState.TopPlayer.Id);
		public Player ActivePlayer => ClientModel<Player>.FromId(activePlayerId);
		public bool IsSinglePlayer => isSinglePlayer;

		private GameResultQueue gameResultQueue = new GameResultQueue();
		
		public Player GetPlayer(PlayerType playerType) {
			switch (playerType) {
				case PlayerType.LocalPlayer:
					return LocalPlayer;
				case PlayerType.RemotePlayer:
					return RemotePlayer;
				default:
					return null;
			}
		}

		public bool IsPlayerActive(PlayerType playerType) {
			// Reference comparison: it is true only when both lookups return the same Player
			// instance. An unknown PlayerType gives null, which never equals a non-null active
			// player.
			return (object) GetPlayer(playerType) == (object) ActivePlayer;
		}

		private ServiceReference<TimerService> timerService;
		private ServiceReference<Data.GameDataService> gameDataService;
		private ServiceReference<GameStateMachine> gameStateMachine;
		private ServiceReference<MultiplayerService> multiplayerService;
		private ServiceReference<CameraController> cameraController;
		private ServiceReference<BackgroundController> backgroundController;
        private ServiceReference<Analytics.KongAnalyticsService> analyticsService;
		private ServiceReference<Pelsara.Mirage.GameFlow.GameFlowManager> gameFlowManager;

		private GameBoard gameBoard;
		private Options options;
		private MatchState matchState;
		private string activePlayerId;
		private bool isSinglePlayer;
		private bool turnWasEnded;
        /// <summary>
        /// Blocks StartSingleplayer from sending a second request while one is pending; it is
        /// cleared when the match-start promise resolves or fails.
        /// </summary>
        private bool startingSingplePlayer;
		
		public RemoteGameService() {
			// Fallback so that a match-start message arriving with no other listener still starts
			// the game.
			multiplayerService.Reference.GetListener<MatchStartListener>().SetDefaultCallback(matchStartData => {
				Debug.LogFormat("<color=#FFA500>{0}</color>", "GAME STARTED WITHOUT ANY LISTENERS. THIS IS TEMPORARY");
				StartGame(matchStartData);
			});
		}

		public void StartSingleplayer() {
            if (startingSingplePlayer == true) {
                return;
            }

            startingSingplePlayer = true;
            isSinglePlayer = true;

            // The one-time listener is registered before the request is sent further down, so the
            // server's match-start reply cannot arrive unobserved.
            IPromise<MatchStartData> loadingPromise = multiplayerService.Reference
                .ListenOnce<MatchStartListener, MatchStartData>()
                .Then(matchStartData =>
                    {
                        startingSingplePlayer = false;
				        StartGame(matchStartData);
                    })
                .Catch(ex =>
                    {
                        startingSingplePlayer = false;
                        Debug.LogError("Error starting singleplayer: " + ex.ToString());
                    });

			// Ties the status window to the loading promise while the start request is
			// outstanding.
			StatusWindow.Show(loadingPromise, true, 0f);
            multiplayerService.Reference.SendStartSingleplayer();
		}

		public void StartGame(MatchStartData matchStartData) {
			// Per-game network callbacks; Reset removes them again, so each StartGame must be
			// paired with a Reset or the callbacks are added twice.
			multiplayerService.Reference.GetListener<MatchResultListener>().AddCallback(OnMatchResult);
			multiplayerService.Reference.GetListener<MatchRewardListener>().AddCallback(OnMatchReward);

			gameResultQueue.AddResultListener<TurnStarted>(OnTurnStarted);

			// All match data is stored before OnGameInitializedEvent fires, so its handlers can
			// read the board, options and players.
			matchState = matchStartData.MatchState;
			options = matchStartData.Options;
			gameBoard = matchState.GameBoard;
			activePlayerId = matchState.ActivePlayer.Id;

			gameStateMachine.Reference.DoTransition<StartGameTransition>();
			OnGameInitializedEvent.Dispatch();

			cameraController.Reference.SwitchToCamera(CameraController.Type.InGame);
			
			// The opening results are replayed only after the environment finishes loading plus a
			// further 0.01 s wait. OnGameLoadedEvent fires just before that replay.
			EnvironmentLoader.LoadEnvironment(matchState.BoardLayout, () => {
				Routine.WaitForSeconds(0.01f, () => {
					OnGameLoadedEvent.Dispatch();
					GameResultQueue.Play(matchStartData.gameResults, false);
					backgroundController.Reference.SetBackground(matchState.BoardLayout);
				});
			});
		}

		/// <summary>
		/// Records whose turn it is. When a turn starts for anyone other than the local player, it
		/// fires OnLocalPlayerEndTurnEvent. If turnWasEnded is set, it only clears the flag
		/// instead, so each setting of the flag suppresses exactly one event.
		/// </summary>
		private void OnTurnStarted(TurnStarted gameResult) {
			activePlayerId = gameResult.Player.Id;
			if (activePlayerId != LocalPlayer.Id) {
				if (!turnWasEnded) {
					OnLocalPlayerEndTurnEvent.Dispatch();
				} else {
					turnWasEnded = false;
				}
			}
		}

		private void OnMatchResult(MatchResultData matchResultData) {
			options = matchResultData.Options;
			// Options are replaced first so later actions use the server's new choices. The second
			// argument is true only when the match finished and the game type is Campaign.
			GameResultQueue.Play(matchResultData.GameResults, matchResultData.DidMatchFinish && gameDataService.Reference.GameType == GameType.Campaign);
		}

		private void OnMatchReward(MatchEndData matchEndData) {
			// Defers the end-of-match flow until the result queue reports it has finished, so the
			// final results play out before Reset clears the queue and models. The reward data is
			// kept by the closure, so it survives the Reset.
			GameResultQueue.AddResultListener<ResultQueueFinished>(gameResult => {
				Reset();
				UserDataUpdate userDataUpdate = matchEndData.UserDataUpdate;
				var progressReward = new ProgressReward(userDataUpdate, matchEndData.DidWin, !matchEndData.DidWin);
				if (matchEndData.DidWin) {
					gameStateMachine.Reference.DoTransition<WinGameTransition>();
				} else {
					gameStateMachine.Reference.DoTransition<LoseGameTransition>();
				}
				progressReward.SetReturnToPreviousScreen(false);
				// When the reward window's promise resolves, OnMatchRewardShown resets the state
				// machine and opens the main menu or campaign.
				progressReward.Show().Then(OnMatchRewardShown);
			});
		}

		private void OnMatchRewardShown() {
			gameStateMachine.Reference.DoTransition<ResetGameTransition>();
			gameFlowManager.Reference.OpenMainMenuOrCampaign();
		}

		public IPromise PlayCard(Card card, Tile tile) {
			// Options map the card and tile to the server's card and target indices; the message
			// carries those indices, not the objects.
			var playOption = options.GetPlayOption(card, tile);
			IPromise promise = DoGameplayAction(new MessageSendPlayCard(currentMatchId, playOption.CardIndex, playOption.TargetIndex));
			return promise;
		}

		public IPromise RecycleCard(Card card) {
			var recycleOption = options.GetRecycleOption(card);
			return DoGameplayAction(new MessageSendRecycleCard(currentMatchId, recycleOption.CardIndex));
		}

		public IPromise EndTurn() {
			return DoGameplayAction(new MessageSendEndTurn(currentMatchId));
		}

		public IPromise ForfeitGame() {
			return DoGameplayAction(new MessageSendMatchForfeit(currentMatchId));
		}

		private DateTime GetGameplayExpireTime() {
			// Without a running turn timer (TurnExpirationTime at its default) this returns
			// default(DateTime). Otherwise it is the local time now plus the remaining turn time;
			// for example, 20 s remaining gives now + 20 s.
			var remaningTurnExpireTime = timerService.Reference.TurnExpirationTime == default(DateTime) ? default(DateTime) : DateTime.Now + timerService.Reference.RemainingTurnTime;
			return remaningTurnExpireTime;
		}

		private IPromise DoGameplayAction(Multiplayer.Socket.Messages.SendMatchMessage message) {
			IPromise promise = multiplayerService.Reference.HandleGameplayAction(message, GetGameplayExpireTime())
				.Catch(exc => HandleGameplayException((NetworkErrorException) exc));
			return promise;
		}

		private void HandleGameplayException(NetworkErrorException exception) {
			NetworkErrorType errorType = exception.errorType;
			// Only the unknown-match error gets handling: a localized popup whose confirm or close
			// resets the service and returns to the main menu or campaign.
			switch (errorType) {
				case NetworkErrorType.MIRAGE_GAMEPLAY_UNKNOWN_MATCH:
					ILocalizationService localization = ServiceLocator.Instance.GetService<ILocalizationService>(true);
					InfoPopupWindow.ShowConfirmOrClose(string.Empty, localization.GetString("unknown-match-error"), delegate {
						Reset();
						gameStateMachine.Reference.DoTransition<ResetGameTransition>();
						gameFlowManager.Reference.OpenMainMenuOrCampaign();
					});
					break;
			}
		}

		/// <summary>
		/// Ends a match: it clears singleplayer mode, removes the per-game network callbacks,
		/// notifies listeners, unloads the environment, empties the result queue and clears all
		/// client models.
		/// </summary>
		public void Reset() {
			isSinglePlayer = false;
			multiplayerService.Reference.GetListener<MatchResultListener>().RemoveCallback(OnMatchResult);
			multiplayerService.Reference.GetListener<MatchRewardListener>().RemoveCallback(OnMatchReward);
			OnGameTerminatedEvent.Dispatch();
			EnvironmentLoader.UnloadCurrentEnvironment();
			GameResultQueue.Clear();
			ClientModel.ClearAll();
		}
	}
}
