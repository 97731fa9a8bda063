/*
 * Keeps the player's quest list in sync with the server and derives the quest screen's order and
 * notification state. Initialize builds the list from startup data, subscribes to server listeners
 * and pads the list to three slots with nulls. Completion, cancel and refresh replies replace the
 * whole list, while progression messages update progress by slot index. Complete, cancel and
 * refresh commands are sent by slot index. The open-quest count last acknowledged is kept in
 * player prefs to detect new quests. Initialize must run first, since the list is null until then.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Timers;
using Promises;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.Quest
{
    public class QuestService
    {
        /// <summary>
        /// The player prefs key for the open-quest count stored by UpdateLocalQuestCount.
        /// </summary>
        private const string QUESTS_AVAILABLE = "QUESTS_AVAILABLE";
        
        private int questsComplete;
        private int totalQuests;

        private Dictionary<string, QuestConfigData> questInfo;

        private List<QuestData> quests;
        public List<QuestData> Quests { get { return quests; } }

        private ServiceReference<MultiplayerService> multiplayerService;
        private ServiceReference<TimerService> timerService;

        public bool HasNotification
        {
            // Also true once the stored reset time has passed on the server clock.
            get { return HasCompletableQuest || HasNewQuest || resetTime < timerService.Reference.CurrentServerTime; }
        }

        public Action QuestDataUpdated;

        /// <summary>
        /// Set from the startup timer config; later it only moves to update reset times that are at
        /// least as late.
        /// </summary>
        private DateTime resetTime;

        /// <summary>
        /// Builds a display order with open unique quests first, then heroic quests, then other
        /// open quests, and granted or empty slots at the end. The first slot seeds the list and
        /// later slots are placed relative to its head. For example, [A normal, B unique, C
        /// granted] goes [A], then [B, A], then [B, A, C]. This needs at least one slot, which the
        /// padding to three provides after Initialize.
        /// </summary>
        public List<QuestData> GetOrderedQuests()
        {
            List<QuestData> result = new List<QuestData>();
            QuestData uniqueQuest = quests[0];
            QuestData newQuest = quests[0];

            result.Add(uniqueQuest);
            
            // The insert point for ordinary quests: 1, behind the first entry, or 0 when the first
            // slot is empty.
            int newQuestSearchStartIndex = result.Count - (newQuest == null ? 1 : 0);

            for (int i = 1; i < quests.Count; ++i)
            {
                QuestData quest = quests[i];

                if (quest == null || quest.Granted)
                {
                    result.Add(quest); //Add Unavailable quests to the end of the list.
                }
                else if (quest.IsUnique || uniqueQuest == null || uniqueQuest.Granted) // Add Unique Quests to the beginning of the list.
                {
                    // Also goes to the front when the current head is empty or already granted.
                    result.Insert(0, quest);
                }
                else if (quest.IsHeroic)
                {
                    // A heroic quest goes right after a unique head, or to the front otherwise.
                    result.Insert(uniqueQuest.IsUnique ? 1 : 0, quest);
                }
                else
                {
                    result.Insert(newQuestSearchStartIndex, quest);
                }

                // The head is read again after each insert so that the next quest is placed
                // against it.
                uniqueQuest = result[0];
                newQuest = result[result.Count - 1];
            }

            return result;
        }

        public bool HasCompletableQuest
        {
            get
            {
                for(int i = 0; i < quests.Count; i++) {
                    if(quests[i] == null || quests[i].Granted)
                        continue; // Completed or Empty quest slot
                    
                    if(quests[i].Progress >= quests[i].Target)
                        return true;
                }
                return false;
            }
        }

        public bool HasNewQuest
        {
            get
            {
                int totalNewQuestCount = 0;
                
                for(int i = 0; i < quests.Count; i++) {
                    if(quests[i] == null || quests[i].Granted)
                        continue; // Completed or Empty quest slot
                    
                    totalNewQuestCount++;
                }

                // True only when more open quests exist than the count saved by
                // UpdateLocalQuestCount. For example, a saved count of 2 and 3 open quests now
                // gives true.
                return totalNewQuestCount > totalQuests;
            }
        }

        public void Initialize(ServerStartupData serverData)
        {
            // Defaults to 0, so before any count is saved, any open quest counts as new.
            totalQuests = PlayerPrefs.GetInt(QUESTS_AVAILABLE, 0);
            questInfo = serverData.QuestConfig;
            quests = new List<QuestData>();
            
            resetTime = DateTimeExtensions.FromUnixTimestamp(serverData.TimerConfig.questReset);
            
            for(int i = 0; i < serverData.UserQuests.Length; i++)
            {
                var userData = QuestUserData.CreateFromArray(serverData.UserQuests[i]);
                // User quests whose id has no config are dropped, so the slot indices follow only
                // the kept entries.
                if(!questInfo.ContainsKey(userData.questId))
                    continue;

                var config = questInfo[userData.questId];
                quests.Add(new QuestData(config, userData));
            }
            
            // Cancel replies are handled like completions: both carry a full quest list that
            // replaces the current one. Progression messages go through OnMatchComplete, which
            // also sends a quest get request, while quest get messages only update progress.
            multiplayerService.Reference.GetListener<QuestCompleteListener>().AddCallback(OnQuestComplete);
            multiplayerService.Reference.GetListener<QuestCancelListener>().AddCallback(OnQuestComplete);
            multiplayerService.Reference.GetListener<QuestProgressionListener>().AddCallback(OnMatchComplete);
            multiplayerService.Reference.GetListener<QuestGetListener>().AddCallback(OnQuestProgression);

            FillEmptyQuestSlots();
        }

        public IPromise<List<QuestDataUpdate>> RefreshQuests()
        {
            // The one-time listener is set up before the request is sent, so the reply cannot
            // arrive unheard. The reply then replaces the list as a completion does.
            var questPromise = multiplayerService.Reference.ListenOnce<QuestRefreshListener, List<QuestDataUpdate>>()
                .Then((a) => { OnQuestComplete(a);});
            multiplayerService.Reference.SendQuestRefresh();

            return questPromise;
        }
        
        public TimeSpan GetResetTimespan()
        {
            // Negative once the reset time has passed.
            return resetTime - timerService.Reference.CurrentServerTime;
        }

        private void OnMatchComplete(int[] obj)
        {
            OnQuestProgression(obj);
            multiplayerService.Reference.SendQuestGet();
        }

        private void OnQuestProgression(int[] obj)
        {
            // Entry i is the progress for slot i; extra entries and empty slots are skipped.
            for(int i = 0; i < obj.Length; i++)
            {
                if(i < quests.Count && quests[i] != null)
                {
                    quests[i].Progress = obj[i];
                }
            }
        }

        private void FillEmptyQuestSlots()
        {
            // Pads the list to three slots; a list that already has three or more is left as is.
            for(int i = quests.Count; i < 3; i++)
            {
                quests.Add(null);
            }
        }

        private void OnQuestComplete(List<QuestDataUpdate> obj)
        {
            // The whole list is rebuilt from the update, so any changes made locally to the old
            // quest objects are lost.
            quests.Clear();
            for(int i = 0; i < obj.Count; i++)
            {
                var q = obj[i];

                // The reset time only moves forward. Each kept quest gets the latest value seen so
                // far in this update, so earlier quests can hold an older value than later ones.
                if (q.ResetTime >= resetTime)
                {
                    resetTime = q.ResetTime;
                }

                if(!questInfo.ContainsKey(q.QuestId))
                    continue;

                // An empty user record supplies the constructor's defaults. The progress set next
                // is not clamped to the target.
                var qdata = new QuestData(questInfo[q.QuestId], new QuestUserData());
                qdata.Progress      = q.QuestProgress;
                qdata.CanCancel     = q.CanCancel;
                qdata.Granted       = q.GrantedRewards;
                qdata.ResetTime     = resetTime;
                quests.Add(qdata);
            }

            FillEmptyQuestSlots();
            // Listeners are notified only after the list has been padded.
            if(QuestDataUpdated != null)
                QuestDataUpdated();
        }

        internal void CheatQuest(QuestData item)
        {
            // Sends the item's slot index; an item that is not in the list sends -1.
            multiplayerService.Reference.SendAddQuestProgress(quests.IndexOf(item));
        }

        public void CompleteQuest(int questIndex)
        {
            // The title is read before sending, so the analytics event does not depend on the list
            // after the server replies.
            string questTitle = quests[questIndex].Title;

            // Declared first so the lambda can refer to itself and unsubscribe on its first call.
            // The analytics event is therefore sent once per request.
            Action<UserDataUpdate> questCompletedCallback = null;
            questCompletedCallback = (userDataUpdate) =>
            {
                multiplayerService.Reference.GetListener<QuestRewardListener>().RemoveCallback(questCompletedCallback);
                KongAnalyticsService analyticsService = ServiceLocator.Instance.GetService<KongAnalyticsService>(required: true);
                analyticsService.EconomyTransaction(
                    "Quest Completion",
                    questTitle,
                    "Quest Screen",
                    userDataUpdate);
            };

            multiplayerService.Reference.GetListener<QuestRewardListener>().AddCallback(questCompletedCallback);
            multiplayerService.Reference.SendCompleteQuest(questIndex);
        }
        /// <summary>
        /// A quest not in the list gives index -1, and quests[-1] throws.
        /// </summary>
        public void CompleteQuest(QuestData quest) { CompleteQuest(quests.IndexOf(quest)); }

        public void CancelQuest(int questIndex)
        {
            multiplayerService.Reference.SendCancelQuest(questIndex);
        }

        public void CancelAllRemainingQuests()
        {
            // Each cancellable quest is sent by its own slot index. The list itself is not changed
            // here, only when the server replies.
            for(int i = 0; i < quests.Count; i++)
            {
                if(quests[i] != null && quests[i].CanCancel)
                {
                    CancelQuest(i);
                }
            }
        }

        public void CancelQuest(QuestData quest) { CancelQuest(quests.IndexOf(quest)); }

        public void UpdateLocalQuestCount()
        {
            int totalNewQuestCount = 0;
            
            for(int i = 0; i < quests.Count; i++) {
                if(quests[i] == null || quests[i].Granted)
                    continue; // Completed or Empty quest slot
                
                totalNewQuestCount++;
            }

            // Saves the current open count as seen, which keeps HasNewQuest false until more open
            // quests arrive.
            totalQuests = totalNewQuestCount;
            PlayerPrefs.SetInt(QUESTS_AVAILABLE, totalNewQuestCount);
        }
    }
}
