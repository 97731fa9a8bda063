/*
 * Button that opens the leaderboard through the game activities service; if the player is logged
 * out, the provider logs in first.
 */
namespace Pelsara.Mirage.GameActivities
{
    using Pelsara.Framework.Core.ServiceLocator;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class OpenLeaderboardButton : GameActivitiesButtonBase
    {
        private ServiceReference<MirageGameActivitiesService> gameActivitiesReference;

        protected override void OnClick()
        {
            gameActivitiesReference.Reference.ShowLeaderboard();
        }
    }
}
