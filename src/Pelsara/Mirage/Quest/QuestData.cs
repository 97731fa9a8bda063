/*
 * Holds one quest as shown to the player, built from its static config and the player's saved
 * progress. The constructor copies the title, objective, target amount and rewards from the
 * config, and marks the quest heroic or unique from the config type. Saved progress is clamped to
 * the target. QuestService later overwrites the mutable properties when server updates arrive.
 */
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Rewards;
using System;
using UnityEngine;

namespace Pelsara.Mirage.Quest
{
    public class QuestData
    {
        private string title; public string Title { get { return title; } }
        private string description; public string Description { get { return description; } }
        private int target; public int Target { get { return target; } }
        private int progress;
        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }
        private bool granted;
        public bool Granted
        {
            get { return granted; }
            set { granted = value; }
        }

        private bool canCancel;
        public bool CanCancel
        {
            get { return canCancel; }
            set { canCancel = value; }
        }

        private DateTime resetTime;
        public DateTime ResetTime
        {
            get { return resetTime; }
            set { resetTime = value; }
        }

        private bool isHeroic;
        public bool IsHeroic
        {
            get { return isHeroic; }
            set { isHeroic = value; }
        }

        private bool isUnique;
        public bool IsUnique
        {
            get { return isUnique; }
            set { isUnique = value; }
        }

        private RewardCollection rewards;
        public RewardCollection Rewards
        {
            get { return rewards; }
        }

        public QuestData(QuestConfigData config, QuestUserData userData)
        {
            // Title holds the config id as is.
            this.title          = config.id;
            this.description    = config.objective;
            this.target         = config.amount;
            this.isHeroic       = config.type == QuestType.HEROIC;
            this.isUnique       = config.type == QuestType.UNIQUE;
            // Clamped so that saved progress above the target reads as exactly complete: progress
            // 7 with amount 5 stores 5. Later writes through Progress are not clamped.
            this.progress       = Mathf.Min(userData.progress, config.amount);
            this.granted        = userData.rewardsGranted;
            this.canCancel      = userData.canCancel;
            this.rewards        = new RewardCollection(config.rewards);
        }
    }
}
