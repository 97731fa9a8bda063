/*
 * Builds an ordered list of rewards and hands it to the shared reward display window, which shows
 * them one after another. The list can come straight from a list or array, from a server user-data
 * update, or from a reward collection. The last two group every card reward into a single
 * CardRewardList entry and put packs before resources.
 */
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Rewards;
using Promises;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
    // A pseudo reward that can consist of multiple rewards that are channeled into different visuals
    public class ProgressReward
    {
        /// <summary>
        /// Fetched once through the window service on first use, then shared by every instance.
        /// </summary>
        static RewardDisplayWindow cachedRewardDisplayWindow = null;

        private List<Reward> rewards = null;
        /// <summary>
        /// Defaults to true. When set, the display window reopens the previously focused window
        /// after the last reward.
        /// </summary>
        private bool returnToPreviousScreen = true;

        public System.Collections.Generic.IList<Reward> Rewards
        {
            // Callers get a read-only wrapper over the list, not a copy.
            get { return rewards.AsReadOnly(); }
        }

        public bool ReturnToPreviousScreen
        {
            get { return returnToPreviousScreen; }
        }

        public ProgressReward(List<Reward> rewards)
        {
            // The list is kept by reference, so later changes by the caller show up here.
            this.rewards = rewards;
        }

        public ProgressReward(Reward[] targetRewards)
        {
            rewards = targetRewards.ToList();
        }

        /// <summary>
        /// The order is the match result, then the rank change, then all cards as one entry, then
        /// packs, then resources. Example: a won match with a trophy change, two cards and one pack
        /// gives Victory, Rank, CardRewardList, Pack. If both flags are true, the victory entry is
        /// used.
        /// </summary>
        public ProgressReward(UserDataUpdate userDataUpdate, bool matchWon = false, bool matchLost = false)
        {
            List<Reward> rewards = new List<Reward>();

            if (matchWon || matchLost)
            {
                rewards.Add(matchWon ? (Reward)new VictoryReward() : new DefeatReward());
            }

            if (userDataUpdate.HasTrophyChange)
            {
                rewards.Add(new RankReward(userDataUpdate.OldTrophyCount, userDataUpdate.NewTrophyCount));
            }

            var obtainedRewards = userDataUpdate.Rewards;

            var cardRewards = obtainedRewards.OfType<CardReward>().ToList();

            if (cardRewards.Count > 0)
            {
                rewards.Add(new CardRewardList(cardRewards));
            }

            rewards.AddRange(obtainedRewards.OfType<PackReward>().ToArray());
            rewards.AddRange(obtainedRewards.OfType<ResourceReward>().ToArray());

            this.rewards = rewards;
        }

        public ProgressReward(RewardCollection rewardCollection)
        {
            List<Reward> rewards = new List<Reward>();

            if (rewardCollection.CardRewards.Count > 0)
            {
                rewards.Add(new CardRewardList(rewardCollection.CardRewards));
            }

            rewards.AddRange(rewardCollection.PackRewards.ToArray());
            rewards.AddRange(rewardCollection.ResourceRewards.ToArray());

            this.rewards = rewards;
        }

        private static RewardDisplayWindow RewardDisplayWindow
        {
            get
            {
                if (cachedRewardDisplayWindow == null)
                {
                    var windowService = new ServiceReference<IWindowService>();
                    cachedRewardDisplayWindow = windowService.Reference.GetWindow<RewardDisplayWindow>();
                }

                return cachedRewardDisplayWindow;
            }
        }

        /// <summary>
        /// The returned promise settles when the window's display routine ends.
        /// </summary>
        public IPromise Show()
        {
            return RewardDisplayWindow.Show(this);
        }

        public void SetReturnToPreviousScreen(bool shouldReturn)
        {
            returnToPreviousScreen = shouldReturn;
        }
    }
}
