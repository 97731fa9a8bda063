/*
 * Connects achievement and leaderboard calls to Game Center through Unity's Social API. The
 * constructor turns on the default achievement banner and starts logging in, so authentication
 * begins as soon as the provider is created. When authentication finishes, OnAuthentication
 * records the login state, runs and clears the callbacks queued by Login, raises OnLoginEvent and
 * ends the authenticating state. Showing the UI while logged out logs in first and retries if the
 * login succeeded. Scores and achievement progress are dropped without notice while logged out.
 */
namespace Pelsara.Mirage.GameActivities
{
    using System;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.SocialPlatforms.GameCenter;

    public class IOSGameActivitiesProvider : IGameActivitiesProvider
    {
        /// <summary>
        /// Set only from the authentication result; the platform is not queried.
        /// </summary>
        private bool isLoggedIn;
        private bool isAuthenticating = true;

        private event Action<bool> LoginCallback;
        public event Action<bool> OnLoginEvent;

        public IOSGameActivitiesProvider()
        {
            GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
            Login();
        }

        public string LeaderboardID { get { return string.Empty; } }

        public bool IsLoggedIn { get { return isLoggedIn; } }
        
        public bool IsAuthenticating { get { return isAuthenticating; } }

        public void Login(Action<bool> targetCallback = null)
        {
            if (targetCallback != null)
                LoginCallback += targetCallback;

            // Each call starts a new authentication. Callbacks from several calls queue up, and
            // all of them run on the next result.
            Social.localUser.Authenticate(OnAuthentication);
        }

        public void ShowLeaderboard()
        {
            if (isLoggedIn)
                GameCenterPlatform.ShowLeaderboardUI(LeaderboardID, TimeScope.AllTime);
            else
                Login((loggedIn) =>
                {
                    if (loggedIn)
                        ShowLeaderboard();
                });
        }

        public void ShowAchievements()
        {
            if (isLoggedIn)
                Social.ShowAchievementsUI();
            else
                Login((loggedIn) =>
                {
                    if (loggedIn)
                        ShowAchievements();
                });
        }

        public void SubmitScore(long score)
        {
            SubmitScore(score, null);
        }

        public void SubmitScore(long score, Action<bool> callback)
        {
            // No callback runs while logged out.
            if (!IsLoggedIn)
                return;

            Social.ReportScore(score, LeaderboardID, callback);
        }
        
        public void ReportAchievementProgress(string achievementID, float progress)
        {
            ReportAchievementProgress(achievementID, progress, null);
        }

        public void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback)
        {
            // Returns without calling the callback when the player is logged out or the ID is null
            // or empty.
            if (!isLoggedIn)
                return;

            if (string.IsNullOrEmpty(achievementID))
                return;

            // The fraction becomes a whole percentage, rounded; for example, 0.756 gives 76.
            var percent = Mathf.RoundToInt(progress * 100);

            Social.ReportProgress(achievementID, percent, callback);
        }

        private void OnAuthentication(bool valid)
        {
            isLoggedIn = valid;
            
            LoginCallback.Dispatch(valid);
            LoginCallback = null;

            OnLoginEvent.Dispatch(valid);

            isAuthenticating = false;
        }
    }
}
