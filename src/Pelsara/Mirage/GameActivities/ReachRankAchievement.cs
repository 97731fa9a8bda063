/*
 * Completes an achievement once the player's rank reaches targetValue and sets it back to zero
 * otherwise. After the user data service is ready, it waits for the user data to be initialized.
 * It then follows rank changes and checks the current rank at once. OnDestroy removes the rank
 * subscription.
 */
namespace Pelsara.Mirage.GameActivities
{
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Mirage.Multiplayer;
    using Pelsara.Mirage.Multiplayer.Ranking;

    /// <summary>
    /// This achievements unlocks when the player reaches a certain rank.
    /// </summary>
    public class ReachRankAchievement : CountableAchievement
    {
        /// <summary>
        /// Static, so all instances share this reference.
        /// </summary>
        static ServiceReference<UserDataService> userDataService;

        private ServiceReference<IRankingService> ranking;
        
        public override void Initialize()
        {
            base.Initialize();

            userDataService.WaitForInstance((instance) => {
                instance.OnUserDataInitialized += OnUserDataInitialized;
            }, ServiceInstanceState.Ready);
        }

        private void OnUserDataInitialized()
        {
            userDataService.Reference.UserData.OnRankChanged += OnRankChanged;
            OnRankChanged(userDataService.Reference.UserData.Rank);

            // Unsubscribing here makes the setup run only once per instance.
            userDataService.Reference.OnUserDataInitialized -= OnUserDataInitialized;
        }

        private void OnRankChanged(int currentRank)
        {
            // Lower rank numbers pass the check. With a targetValue of 10, rank 5 gives 1 and rank
            // 12 gives 0.
            if (targetValue >= currentRank)
            {
                SetProgress(1);
                return;
            }

            SetProgress(0);
        }
        
        private void OnDestroy()
        {
            if (userDataService.CachedReference != null && userDataService.CachedReference.UserData != null)
                userDataService.CachedReference.UserData.OnRankChanged -= OnRankChanged;
        }
    }
}
