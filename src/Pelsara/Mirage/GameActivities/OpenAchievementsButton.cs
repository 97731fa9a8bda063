/*
 * Button that opens the achievements screen through the game activities service; if the player is
 * logged out, the provider logs in first.
 */
namespace Pelsara.Mirage.GameActivities
{
    using Pelsara.Framework.Core.ServiceLocator;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class OpenAchievementsButton : GameActivitiesButtonBase
    {
        private ServiceReference<MirageGameActivitiesService> gameActivitiesReference;

        protected override void OnClick()
        {
            gameActivitiesReference.Reference.ShowAchievements();
        }
    }
}
