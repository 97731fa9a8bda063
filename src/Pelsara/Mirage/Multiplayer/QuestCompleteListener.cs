/*
 * Five listeners handle quest traffic: completion, completion rewards, quest progress in match
 * results, cancellation and refresh. Each quest entry arrives as an array and is turned into
 * QuestUserData by CreateFromArray, then into a QuestDataUpdate. QuestCompleteListener and
 * QuestRewardListener both bind QUEST_COMPLETE and read different parts of it, and
 * QuestProgressionListener binds MATCH_RESULT next to the match reward listener. Only the refresh
 * listener sets ResetTime.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using System;
using System.Collections.Generic;

namespace Pelsara.Mirage.Multiplayer
{
    public class QuestCompleteListener : ServerMessageListener<MessageReceiveQuestComplete, List<QuestDataUpdate>>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.QUEST_COMPLETE;

        protected override bool ParseMessage(MessageReceiveQuestComplete message, out List<QuestDataUpdate> obj)
        {
            // The empty list is assigned before the null check, so a failed parse returns an empty
            // list rather than null.
            obj = new List<QuestDataUpdate>();
            if (message.quests == null)
            {
                return false;
            }
            if (message.quests != null)
            {
                for (int i = 0; i < message.quests.Length; i++)
                {
                    // Each array entry is one quest, decoded by CreateFromArray; the output keeps
                    // the message order.
                    QuestUserData _quest = QuestUserData.CreateFromArray(message.quests[i]);

                    obj.Add(new QuestDataUpdate(_quest.progress, _quest.questId, _quest.canCancel, _quest.rewardsGranted));
                }
            }

            return true;
        }
    }

    public class QuestRewardListener : ServerMessageListener<MessageReceiveQuestComplete, UserDataUpdate>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.QUEST_COMPLETE;

        protected override bool ParseMessage(MessageReceiveQuestComplete message, out UserDataUpdate userDataUpdate)
        {
            // A completion without rewards reports failure, so the quest list above can still be
            // handled on its own.
            if (message.rewards == null)
            {
                userDataUpdate = null;
                return false;
            }

            userDataUpdate = MessageDataUtility.ParseRewardsData(message.rewards.trophies, message.rewards.level, message.rewards.resources, message.rewards.cards, message.rewards.chests);

            return true;
        }
    }

    public class QuestProgressionListener : ServerMessageListener<MessageReceiveMatchResult, int[]>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCH_RESULT;

        protected override bool ParseMessage(MessageReceiveMatchResult message, out int[] obj)
        {
            // An empty array stands in as the result when matchResults is missing.
            obj = new int[0];

            if (message.matchResults == null)
            {
                return false;
            }

            // Passes the array reference from the message through as is, without copying it.
            obj = message.matchResults.quests;

            return true;
        }
    }

    public class QuestCancelListener : ServerMessageListener<MessageReceiveQuestCancel, List<QuestDataUpdate>>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.QUEST_CANCEL;

        protected override bool ParseMessage(MessageReceiveQuestCancel message, out List<QuestDataUpdate> obj)
        {
            // As with completion, the result is an empty list rather than null when quests is
            // missing.
            obj = new List<QuestDataUpdate>();
            if (message.quests == null)
            {
                return false;
            }
            if (message.quests != null)
            {
                for (int i = 0; i < message.quests.Length; i++)
                {
                    QuestUserData _quest = QuestUserData.CreateFromArray(message.quests[i]);

                    obj.Add(new QuestDataUpdate(_quest.progress, _quest.questId, _quest.canCancel, _quest.rewardsGranted));
                }
            }

            return true;
        }
    }

    public class QuestRefreshListener : ServerMessageListener<MessageRecieveQuestRefresh, List<QuestDataUpdate>>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.QUEST_REFRESH;

        protected override bool ParseMessage(MessageRecieveQuestRefresh message, out List<QuestDataUpdate> dataUpdate)
        {
            dataUpdate = new List<QuestDataUpdate>();
            if (message.quests == null)
            {
                return false;
            }
            if (message.quests != null)
            {
                for (int i = 0; i < message.quests.Length; i++)
                {
                    QuestUserData _quest = QuestUserData.CreateFromArray(message.quests[i]);

                    dataUpdate.Add(new QuestDataUpdate(_quest.progress, _quest.questId, _quest.canCancel, _quest.rewardsGranted));

                    // Every quest in a refresh gets the same reset time from timers.questReset.
                    // Indexing by i works because exactly one item is added per loop pass.
                    dataUpdate[i].ResetTime = DateTimeExtensions.FromUnixTimestamp(message.timers.questReset);
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Progress, id and flags are fixed at construction; ResetTime is the only settable value and
    /// stays default(DateTime) unless the refresh listener sets it.
    /// </summary>
    public class QuestDataUpdate
    {
        private string questId;
        private int questProgress;
        private bool canCancel;
        private bool grantedRewards;

        private DateTime resetTime;

        /// <summary>
        /// Only progress is required; the id defaults to an empty string and both flags to false.
        /// </summary>
        public QuestDataUpdate(int questProgress, string questId = "", bool canCancel = false, bool rewardsGranted = false)
        {
            this.questProgress = questProgress;
            this.questId = questId;
            this.canCancel = canCancel;
            grantedRewards = rewardsGranted;
        }

        public string QuestId => questId;
        public int QuestProgress => questProgress;
        public bool CanCancel => canCancel;
        public bool GrantedRewards => grantedRewards;

        public DateTime ResetTime { get => resetTime; set => resetTime = value; }
    }
}
