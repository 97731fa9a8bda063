/*
 * Decides what the player sees when the game scene starts. If server startup reported an active
 * match and the tutorial campaign is finished, it offers to continue or concede that match and
 * waits for either a match reward or a match resume message. Otherwise, and also after a reward
 * screen, it opens the main menu, the first tutorial stage or the first campaign group. Initialize
 * must run before OnGameSceneStart so that activeMatchId is set. Once initialized, the object
 * survives scene loads.
 */
namespace Pelsara.Mirage.GameFlow
{
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.Localization;
    using Pelsara.Framework.Localization.UI;
    using Pelsara.Framework.Routines;
    using Pelsara.Framework.UserInterface;
    using Pelsara.Mirage.Campaign;
    using Pelsara.Mirage.Client;
    using Pelsara.Mirage.Client.Data;
    using Pelsara.Mirage.GameActivities;
    using Pelsara.Mirage.Multiplayer;
    using Pelsara.Mirage.StateMachine;
    using Pelsara.Mirage.StateMachine.Game;
    using Pelsara.Mirage.UI.Widgets.Buttons;
    using Pelsara.Mirage.UI.Windows;
    using System;
    using UnityEngine;

    public class GameFlowManager : MonoBehaviour, Pelsara.Mirage.SceneManagement.IOnGameSceneStart
    {
        ServiceReference<IGameService> gameService;
        ServiceReference<IWindowService> windowService;
        ServiceReference<CampaignService> campaignService;
        ServiceReference<MultiplayerService> multiplayerService;
        ServiceReference<GameStateMachine> gameStateMachine;

        private string activeMatchId;

        private LocalizationKey continueGameMessage = new LocalizationKey("continue_active_game_message");

        public void Awake()
        {
            // Registers this instance with the service locator so that other code can resolve it.
            ServiceLocator.Instance.RegisterInstance(this);
        }

        public void Initialize(ServerStartupData serverStartupData)
        {
            DontDestroyOnLoad(gameObject);

            // A null or empty value means there is no match to resume.
            activeMatchId = serverStartupData.ActiveMatchID;
        }

        public void OnGameSceneStart()
        {
            if (string.IsNullOrEmpty(activeMatchId) || !campaignService.Reference.TutorialCampaignFinished())
            {
                OpenMainMenuOrCampaign();
                return;
            }

            // Declared before they are assigned so that each lambda can pass itself and the other
            // one to RemoveCallback.
            Action<MatchEndData> matchRewardListener = null;
            Action<MatchStartData> matchResumeListener = null;
            matchRewardListener = (MatchEndData matchEndData) =>
            {
                // Both listeners are removed first, so only the first of the two responses is
                // handled.
                var listener = multiplayerService.Reference.GetListener<MatchRewardListener>();
                listener.RemoveCallback(matchRewardListener);
                multiplayerService.Reference.GetListener<MatchResumeListener>().RemoveCallback(matchResumeListener);

                ClientModel.ClearAll();

                UserDataUpdate userDataUpdate = matchEndData.UserDataUpdate;
                // The last two arguments are the win flag and its inverse.
                var progressReward = new UI.Windows.RewardDisplay.ProgressReward(userDataUpdate, matchEndData.DidWin, !matchEndData.DidWin);
                progressReward.SetReturnToPreviousScreen(false);
                progressReward.Show().Then(() =>
                {
                    // Resets the game only if it is currently in the gameplay state, then returns
                    // to the menu or the campaign.
                    if (gameStateMachine.Reference.GetState<GameplayState>().IsCurrentState)
                    {
                        gameStateMachine.Reference.DoTransition<ResetGameTransition>();
                    }
                    OpenMainMenuOrCampaign();
                });
            };
            matchResumeListener = (MatchStartData matchStartData) =>
            {
                var listener = multiplayerService.Reference.GetListener<MatchRewardListener>();
                listener.RemoveCallback(matchRewardListener);
                multiplayerService.Reference.GetListener<MatchResumeListener>().RemoveCallback(matchResumeListener);
                // Resuming starts gameplay with the match data from the message instead of opening
                // any menu.
                gameService.Reference.StartGame(matchStartData);
            };

            multiplayerService.Reference.GetListener<MatchRewardListener>().AddCallback(matchRewardListener);
            multiplayerService.Reference.GetListener<MatchResumeListener>().AddCallback(matchResumeListener);

            // These buttons only send the forfeit or resume request for activeMatchId; they do not
            // change screens themselves.
            var concedeButton = new ButtonData("gameplay_concede", () => multiplayerService.Reference.SendForfeit(activeMatchId));
            var continueButton = new ButtonData("generic_continue", () => multiplayerService.Reference.SendResume(activeMatchId));

            InfoPopupWindow.Show("CONTINUE", continueGameMessage.Localize(), continueButton, concedeButton);
        }

        /// <summary>
        /// Stops the first stage from starting automatically more than once per session. It is set
        /// only when the delayed call actually runs.
        /// </summary>
        private bool firstStagePlayedThisSession;
        /// <summary>
        /// Requires at least one campaign group that has at least one stage, because the first
        /// stage is read before any branch. Debug builds never start that stage automatically and
        /// open campaign group 0 instead.
        /// </summary>
        public void OpenMainMenuOrCampaign()
        {
            // Open the Main Menu for this session if the Tutorial has finished
            var firstStage = campaignService.Reference.Groups[0].Stages[0];
            if (campaignService.Reference.TutorialCampaignFinished())
            {
                windowService.Reference.Open(WindowID.MainMenuWindow);
            }
            // Open the First Stage if the Tutorial hasn't finished yet and the game is not on development,
            // and the first stage wasn't played yet in this session
            else if (!Debug.isDebugBuild && !firstStagePlayedThisSession && firstStage.Progress != Progress.Completed)
            {
                // The stage starts one frame later, not during this call.
                Routine.WaitForNumberOfFrames(1, () =>
                {
                    campaignService.Reference.PlayStage(firstStage);
                    firstStagePlayedThisSession = true;
                });
            }
            // Open the Campaign Group 0 otherwise.
            else
            {
                CampaignGroupWindow.Show(0);
            }
        }
    }
}
