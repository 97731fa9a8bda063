/*
 * Counts ranked wins toward an achievement. Each time the win transition starts and the game type
 * is Ranked, the count rises by one, so with a targetValue of 10 each win adds 0.1 progress. The
 * subscription is made in Initialize and removed in OnDestroy.
 */
namespace Pelsara.Mirage.GameActivities
{
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Mirage.Client.Data;
    using Pelsara.Mirage.StateMachine.Game;

    /// <summary>
    /// This achievements unlocks when the player wins X Ranked games.
    /// </summary>
    public class WinXRankedGamesAchievement : CountableAchievement
    {
        /// <summary>
        /// Static, so all instances share these references.
        /// </summary>
        static ServiceReference<GameStateMachine> gameStateMachine;
        static ServiceReference<GameDataService> gameDataService;

        public override void Initialize()
        {
            base.Initialize();

            gameStateMachine.Reference.GetTransition<WinGameTransition>().OnStartTransitionEvent += OnWinGame;
        }
        
        private void OnDestroy()
        {
            gameStateMachine.Reference.GetTransition<WinGameTransition>().OnStartTransitionEvent -= OnWinGame;
        }

        private void OnWinGame()
        {
            if (gameDataService.Reference.GameType != GameType.Ranked)
                return;

            IncreaseValue(1);
        }
    }
}
