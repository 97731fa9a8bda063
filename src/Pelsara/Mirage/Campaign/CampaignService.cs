/*
 * Builds campaign groups and stages from server startup data and tracks which group and stage are
 * selected. When a campaign game is won, it advances progress by unlocking the next stage, or the
 * next group's first stage. Initialize must run before any other use: it fills the lookups and
 * reports the service ready. Start hooks the win transition, and PlayStage sets the game type and
 * selection before starting a single-player game.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Data;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.StateMachine.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelsara.Mirage.Campaign
{
    public class CampaignService : MonoBehaviour, IAsyncService
    {
        public Action OnStageCompletedEvent;

        ServiceReference<MultiplayerService> multiplayerService;
        ServiceReference<GameStateMachine> gameStateMachine;
        ServiceReference<GameDataService> gameDataService;
        ServiceReference<IGameService> gameService;

        List<CampaignGroup> groups = new List<CampaignGroup>();
        Dictionary<string, CampaignGroup> groupsById = new Dictionary<string, CampaignGroup>();
        Dictionary<string, CampaignStage> stagesById = new Dictionary<string, CampaignStage>();

        CampaignGroup selectedGroup;
        CampaignStage selectedStage;

        bool isServiceReady;

        public List<CampaignGroup> Groups { get { return groups; } }
        public CampaignGroup SelectedGroup { get { return selectedGroup; } }
        public CampaignStage SelectedStage { get { return selectedStage; } }

        public bool IsServiceReady { get { return isServiceReady; } }

        public void Initialize(ServerStartupData serverData)
        {
			// Initialize rebuilds all lists and maps from scratch. A repeated group id or stage id
			// throws from Dictionary.Add.
			groups = new List<CampaignGroup>();
            groupsById.Clear();
            for (int i = 0; i < serverData.CampaignConfig.groups.Length; i++)
            {
                CampaignGroupData data = serverData.CampaignConfig.groups[i];
                CampaignGroup group = new CampaignGroup(data);
                groups.Add(group);
                groupsById.Add(group.Id, group);
            }

            stagesById.Clear();
            for (int i = 0; i < serverData.CampaignConfig.stages.Length; i++)
            {
                CampaignStageData stageData = serverData.CampaignConfig.stages[i];
                // A stage whose group id matches no group gets a null group, and AddStage then
                // throws a NullReferenceException.
                CampaignGroup group = groups.Find(c => c.Id == stageData.group);
                // The stored per-user value for this stage id is cast directly to Progress.
                Progress progress = (Progress)serverData.UserCampaign[stageData.id];
                CampaignStage stage = new CampaignStage(stageData, progress);
                group.AddStage(stage);
                stagesById.Add(stageData.id, stage);
            }

            // Defaults to the first group and its first stage. Both are null when there are no
            // groups.
            selectedGroup = groups.FirstOrDefault();
            selectedStage = selectedGroup == null ? null : selectedGroup.Stages.FirstOrDefault();

            isServiceReady = true;
            ServiceLocator.Instance.ReportInstanceReady<CampaignService>(this);
        }

        public void Start()
        {
            gameStateMachine.Reference.GetTransition<WinGameTransition>().OnStartTransitionEvent += OnWinGameTransition;
        }

        void OnWinGameTransition()
        {
            // Only campaign games advance progress. Wins of other game types are ignored.
            if(gameDataService.Reference.GameType == GameType.Campaign)
            {
                CompleteSelectedStage();
            }
        }

        public void SelectGroup(CampaignGroup group)
        {
            selectedGroup = group;
        }

        public void SelectGroup(string id)
        {
            // Throws KeyNotFoundException for an unknown id, unlike GetGroupByID, which returns
            // null.
            selectedGroup = groupsById[id];
        }

        public void SelectStage(CampaignStage stage)
        {
            selectedStage = stage;
        }

        public void SelectStage(string id)
        {
            selectedStage = stagesById[id];
        }

        public void CompleteSelectedStage()
        {
            // Replaying a completed stage changes nothing and raises no event.
            if (selectedStage.Progress == Progress.Completed) return;

            selectedStage.Progress = Progress.Completed;
            // selectedStage is expected to be in selectedGroup, because its index there decides
            // what gets unlocked. Example: with three stages, completing index 1 unlocks index 2,
            // while completing index 2 gives 3, which equals Count, so the group is marked
            // Completed and the first stage of the next non-empty group becomes Available.
            int stageIndex = selectedGroup.Stages.IndexOf(selectedStage);
            int nextStageIndex = stageIndex + 1;
            if (nextStageIndex < selectedGroup.Stages.Count)
            {
                selectedGroup.Stages[nextStageIndex].Progress = Progress.Available;
            }
            else
            {
                int groupIndex = groups.IndexOf(selectedGroup);
                int nextGroupIndex = groupIndex + 1;
                selectedGroup.Progress = Progress.Completed;
                if (nextGroupIndex < groups.Count && groups[nextGroupIndex].Stages.Count > 0)
                {
                    groups[nextGroupIndex].Stages[0].Progress = Progress.Available;
                }
            }
			OnStageCompletedEvent.Dispatch();
        }

        public CampaignGroup GetGroupByID(string targetID)
        {
            CampaignGroup group;
            groupsById.TryGetValue(targetID, out group);
            return group;
        }

        public CampaignStage GetStageByID(string targetID)
        {
            CampaignStage stage;
            stagesById.TryGetValue(targetID, out stage);
            return stage;
        }
        public bool TutorialCampaignFinished()
        {
            if (IsServiceReady)
            {
                // When the service is ready, the stored flag is recomputed from the first group's
                // progress. Otherwise the last stored value is returned, defaulting to false.
                DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.TutorialCompleted, groups.IsEmpty() ? false : groups[0].Progress == Progress.Completed);
            }
            return DataStorage<AnalyticsDataKey>.GetData<bool>(AnalyticsDataKey.TutorialCompleted, false);
        }

        public void PlayStage(CampaignStage campaignStage)
        {
            // The game type is set before the game starts, so the win transition will count this
            // game as a campaign win.
            gameDataService.Reference.GameType = GameType.Campaign;
            SelectStage(campaignStage);

            gameService.Reference.StartSingleplayer();
        }
    }
}
