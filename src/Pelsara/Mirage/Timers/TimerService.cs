/*
 * Keeps an estimate of server time and of the current turn's deadline, and raises timer events for
 * the UI and the local player. Server time is anchored by a startup timestamp and later server
 * replies, then advanced by local clock time since the last update. After the game scene starts,
 * it subscribes to server listeners and to game lifecycle events. While a game runs it reports the
 * remaining turn time every frame. Each turn timer message resets a routine that signals the end
 * of the local player's turn one second early.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Multiplayer;
using UnityEngine;
using System;
using Pelsara.Mirage.SceneManagement;

namespace Pelsara.Mirage.Timers
{
	public class TimerService : MonoBehaviour, IOnGameSceneStart
	{	
		DateTime serverTime;
		DateTime lastRequestedTime;
		DateTime lastUpdatedTime;

		DateTime turnExpirationTime;
		string  turnTimePlayerId;

		Routine turnTimeEndingRoutine;
		Routine turnTimerUpdateRoutine;

		public event Action LocalPlayerTimerStarted;
		public event Action LocalPlayerTimerExtended;
		public event Action LocalPlayerTimerEnded;

		public event Action<TimeSpan> TurnTimerUpdated;

		public DateTime CurrentServerTime
		{
			get
			{
				// Example: a server time of 12:00:00 received 5 local seconds ago gives 12:00:05.
				return serverTime + (DateTime.Now - lastUpdatedTime);
			}
		}

		public DateTime TurnExpirationTime
		{
			get
			{
				return turnExpirationTime;
			}
		}

		public TimeSpan RemainingTurnTime
		{
			get 
			{
				return turnExpirationTime.Subtract(CurrentServerTime);
			}
		}

		public void Initialize(ServerStartupData serverData)
		{
			serverTime = DateTimeExtensions.FromUnixTimestamp(default(DateTime), serverData.TimerConfig.current);
			lastUpdatedTime = DateTime.Now;
			lastRequestedTime = DateTime.Now;

			// The reply is handled by UpdateServerTime, which is registered as a listener callback
			// in OnGameSceneStart.
			RequestUpdateTime();
		}
		

		public void OnGameSceneStart()
		{
			var multiplayerService = ServiceLocator.Instance.GetService<MultiplayerService>(true);

			multiplayerService.GetListener<ServerTimeListener>().AddCallback(UpdateServerTime);
			multiplayerService.GetListener<MatchStartTimerListener>().AddCallback(UpdateTurnTimer);
			multiplayerService.GetListener<MatchResumeTimerListener>().AddCallback(UpdateTurnTimer);
			multiplayerService.GetListener<MatchTimerListener>().AddCallback(UpdateTurnTimer);

			var gameService = ServiceLocator.Instance.GetService<IGameService>(true);
			gameService.OnGameInitializedEvent += OnGameInitialized;
			gameService.OnGameTerminatedEvent += OnGameTerminated;
		}

		void OnGameInitialized()
		{
			Debug.Log("<color=#ff0000>TIMER ROUTINE STARTED</color>");
			turnTimerUpdateRoutine = Routine.Update(delegate {
				TurnTimerUpdated.Dispatch(RemainingTurnTime);
			});
		}

		void OnGameTerminated()
		{
			Debug.Log("<color=#ff0000>TIMER ROUTINE STOPPED</color>");
			turnTimerUpdateRoutine.Stop ();
			turnTimerUpdateRoutine = null;
			if(turnTimeEndingRoutine != null)
			{
				turnTimeEndingRoutine.Stop();
				turnTimeEndingRoutine = null;
			}
			// Clearing the event drops every subscriber, so listeners must subscribe again for the
			// next game.
			TurnTimerUpdated = null;
			turnExpirationTime = default(DateTime);
		}

		void RequestUpdateTime()
		{
			lastRequestedTime = DateTime.Now;
			var multiplayerService = ServiceLocator.Instance.GetService<MultiplayerService>(true);
			multiplayerService.SendServerTimeRequest();
		}
				
		void UpdateServerTime(DateTime serverTime)
		{
			lastUpdatedTime = DateTime.Now;
			this.serverTime = serverTime;

			Debug.Log("[TimerService] time difference: " + (lastUpdatedTime - lastRequestedTime).TotalMilliseconds);
			Debug.Log("[TimerService] new server time: " + serverTime.ToString("hh:mm:ss"));
		}

		void UpdateTurnTimer(DateTime turnExpirationTime, string activePlayerId)
		{
			// A default expiration time is ignored, which leaves the previous deadline and
			// routines untouched.
			if(turnExpirationTime == default(DateTime))
			{
				return;
			}

			this.turnExpirationTime = turnExpirationTime;
			TurnTimerUpdated.Dispatch(RemainingTurnTime);

			if(turnTimeEndingRoutine != null)
			{
				turnTimeEndingRoutine.Stop();
				turnTimeEndingRoutine = null;
			}

			var remainingTurnSeconds = (float) RemainingTurnTime.TotalSeconds;
			// Ends one second before the deadline, so 30 seconds remaining waits 29.
			turnTimeEndingRoutine = Routine.WaitForSeconds(remainingTurnSeconds - 1f);

			var userData = ServiceLocator.Instance.GetService<UserDataService>(true);

			if(userData.UserData.UserID == activePlayerId)
			{
				turnTimeEndingRoutine.OnFinishedEvent += delegate
				{
					LocalPlayerTimerEnded.Dispatch();
				};

				// Started is raised when the turn passes to the local player from someone else.
				// Extended is raised when the same player's deadline arrives again.
				var turnEventToDispatch = turnTimePlayerId != activePlayerId ? LocalPlayerTimerStarted : LocalPlayerTimerExtended;
				turnEventToDispatch.Dispatch();
			}
			
			turnTimePlayerId = activePlayerId;
		}
	}
}
