/*
 * Game activities service that completes its setup only when the service locator registers it. It
 * creates the platform provider, initializes every active Achievement under this object, marks
 * itself ready and then starts a login. Achievements are therefore set up before any login result
 * arrives. The two tweak actions forward to the provider.
 */
namespace Pelsara.Mirage.GameActivities
{
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.TweakPanel;
    using UnityEngine;

    /// <summary>
    /// Service that handles the multiplaform achievement system
    /// </summary>
    [TweakableClass("Game Activities")]
    public class MirageGameActivitiesService : GameActivitiesService, IAsyncService, IOnServiceRegistered
    {
        private Achievement[] achievements;

        public bool IsServiceReady { get; private set; }
        
        /// <summary>
        /// Need to wait for this event as well as the initialization
        /// </summary>
        public void OnServiceRegistered()
        {
            Initialize();

            // GetComponentsInChildren includes this object and all nested children, but by default
            // it skips inactive ones.
            achievements = GetComponentsInChildren<Achievement>();
            for (int i = 0; i < achievements.Length; i++)
            {
                achievements[i].Initialize();
            }

            // The service reports itself ready without waiting for the login result.
            IsServiceReady = true;

            Provider.Login(null);
        }

        [TweakAction]
        public void ShowAchievements()
        {
            Provider.ShowAchievements();
        }

        [TweakAction]
        public void ShowLeaderboard()
        {
            Provider.ShowLeaderboard();
        }
    }
}
