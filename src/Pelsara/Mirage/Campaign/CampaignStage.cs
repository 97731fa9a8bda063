/*
 * Holds one campaign stage's id, deck-override flag and two reward collections built from server
 * data. Progress is the only mutable part.
 */
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Rewards;

namespace Pelsara.Mirage.Campaign
{
    public class CampaignStage
    {
        string id;
        Progress progress;
        bool overrideDeck;
        RewardCollection firstTimeReward;
        RewardCollection repeatReward;

        public CampaignStage(CampaignStageData data, Progress progress)
        {
            id = data.id;
            this.progress = progress;
            overrideDeck = data.overrideDeck;
            firstTimeReward = new RewardCollection(data.rewardsFirstTime);
            repeatReward = new RewardCollection(data.rewardsRepeat);
        }

        public string Id { get { return id; } }
        public Progress Progress { get { return progress; } set { progress = value; } }
        public bool OverrideDeck { get { return overrideDeck; } }
        public RewardCollection FirstTimeReward { get { return firstTimeReward; } }
        public RewardCollection RepeatReward { get { return repeatReward; } }
        /// <summary>
        /// Example: an Available or locked stage reports firstTimeReward. Once
        /// CompleteSelectedStage marks it Completed, it reports repeatReward.
        /// </summary>
        public RewardCollection Reward { get { return progress == Progress.Completed ? repeatReward : firstTimeReward; } }
    }
}
