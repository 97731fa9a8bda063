/*
 * Campaign tutorial stage that teaches card recycling. On start it listens for the local player's
 * turns. On the first turn it shows the recycling balloon after two seconds, and a card recycle
 * ends that step. On the second turn it stops listening for turns and shows a reminder balloon. If
 * the selected stage's progress was Available at start, it also listens for match rewards, creates
 * the starter deck on a win, and removes that listener when the tutorial ends.
 */
namespace Pelsara.Mirage.UI.Windows.Tutorial
{
	using UnityEngine;
	using Framework.Routines;
	using Configs.Players;
	using Client;
	using Client.Results;
	using Framework.Core.ServiceLocator;
	using Campaign;
	using Multiplayer;
	using Gameplay;

	public class RefreshCardStageTutorial : StageTutorial
	{
#pragma warning disable 649
		[SerializeField]
		private string refreshCardTitle;

		[SerializeField]
		private string refreshCardDescription;

		[SerializeField]
		private string reminderTitle;

		[SerializeField]
		private string reminderDescription;
#pragma warning restore 649

		private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();
		private ServiceReference<CampaignService> campaignService = new ServiceReference<CampaignService>();
		private ServiceReference<MultiplayerService> multiplayerService = new ServiceReference<MultiplayerService>();
		private ServiceReference<IDeckManager> deckManager = new ServiceReference<IDeckManager>();

		/// <summary>
		/// Records whether the reward callback was added, so OnTutorialEnded removes it only when
		/// it was registered.
		/// </summary>
		private bool listeningToRewards;
		/// <summary>
		/// Counts the local player's turn starts since the tutorial began; only the values 1 and 2
		/// trigger anything.
		/// </summary>
		private int turnCount;

		private GameResultQueue resultQueue { get { return gameService.Reference.GameResultQueue; } }

		protected override void OnTutorialStarted()
		{
			resultQueue.AddResultListener<TurnStarted>(OnTurnStarted, IsPlayerMe);
			// Turned off for the tutorial; OnCardRecycled turns it back on after the first
			// recycle.
			DoneButtonController.instance.ShowButtonWhenRecycleLeft = false;

			if (campaignService.Reference.SelectedStage.Progress == Progress.Available)
			{
				multiplayerService.Reference.GetListener<MatchRewardListener>().AddCallback(OnRewardsGained);
				listeningToRewards = true;
			}
		}

		protected override void OnTutorialEnded()
		{
			if (listeningToRewards)
			{
				multiplayerService.Reference.GetListener<MatchRewardListener>().RemoveCallback(OnRewardsGained);
				listeningToRewards = false;
			}
		}

		/// <summary>
		/// Filter that lets only the local player's turn starts reach OnTurnStarted.
		/// </summary>
		private bool IsPlayerMe(IPlayerResult gameResult)
		{
			return gameResult.Player.GetPlayerType() == PlayerType.LocalPlayer;
		}

		private void OnTurnStarted(TurnStarted gameResult)
		{
			turnCount++;
			if(turnCount == 1)
			{
				// Added only on the first turn and with no player filter, so the first recycle
				// after that ends the step.
				resultQueue.AddResultListener<CardRecycled>(OnCardRecycled);
				Routine.WaitForSeconds(2, () => tutorialWidgets.ShowBalloon(refreshCardTitle, refreshCardDescription, 338));
			}
			if(turnCount == 2)
			{
				// Removed with the same filter it was added with, so turnCount stops growing after
				// the second turn.
				resultQueue.RemoveResultListener<TurnStarted>(OnTurnStarted, IsPlayerMe);
				Routine.WaitForSeconds(2, () => tutorialWidgets.ShowBalloon(reminderTitle, reminderDescription, 0, OnContinueTapped));
			}
		}

		private void OnContinueTapped()
		{
			tutorialWidgets.HideBalloon();
		}

		private void OnCardRecycled(CardRecycled gameResult)
		{
			// Ends the step on the first recycle, then drops the listener so later recycles do not
			// end it again.
			EndTutorialStep("Explains Card Recycling", 1);
			resultQueue.RemoveResultListener<CardRecycled>(OnCardRecycled);
			tutorialWidgets.HideBalloon();
			DoneButtonController.instance.ShowButtonWhenRecycleLeft = true;
		}

		private void OnRewardsGained(Multiplayer.MatchEndData data)
		{
			if (!data.DidWin)
				return;

			// Runs only for a won match while the reward listener is registered.
			deckManager.Reference.CreateStarterDeck(null, null);
		}
	}
}
