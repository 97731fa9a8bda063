/*
 * Connects the game's achievement and leaderboard calls to Google Play Games. The constructor
 * activates the platform, with debug logging only in debug builds, and Login starts
 * authentication. When authentication finishes, OnAuthentication runs the one-shot callbacks
 * queued by Login, clears them, raises OnLoginEvent and ends the authenticating state. Showing the
 * leaderboard or achievements while logged out first logs in, then retries if the login succeeded.
 * Scores and achievement progress are passed straight to the platform.
 */
namespace Pelsara.Mirage.GameActivities
{
    using System;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    public class AndroidGameActivitiesProvider : IGameActivitiesProvider
    {
        public AndroidGameActivitiesProvider()
        {
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = UnityEngine.Debug.isDebugBuild;
            GooglePlayGames.PlayGamesPlatform.Activate();
        }

        /// <summary>
        /// Starts as true and becomes false after the first authentication result, whether that
        /// result is success or failure.
        /// </summary>
        private bool isAuthenticating = true;

        /// <summary>
        /// Holds the callbacks passed to Login. They are cleared after each authentication result,
        /// while OnLoginEvent subscribers stay subscribed.
        /// </summary>
        private event Action<bool> LoginCallback;
        public event Action<bool> OnLoginEvent;

        public void LoadAchievements(Action<IAchievement[]> onAchievementsLoaded)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements(onAchievementsLoaded);
        }

        public string LeaderboardID { get { return string.Empty; } }

        public bool IsLoggedIn { get { return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated(); } }

        public bool IsAuthenticating { get { return isAuthenticating; } }

        public void Login(Action<bool> targetCallback = null)
        {
            if (targetCallback != null)
                LoginCallback += targetCallback;

            GooglePlayGames.PlayGamesPlatform.Instance.localUser.Authenticate(OnAuthentication);
        }

        public void ShowLeaderboard()
        {
            // If the login fails, the UI is not shown and no further attempt is made.
            if (IsLoggedIn)
                GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
            else
                Login((loggedIn) =>
                {
                    if (loggedIn)
                        ShowLeaderboard();
                });
        }

        public void ShowAchievements()
        {
            if (IsLoggedIn)
                GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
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
            GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, LeaderboardID, callback);
        }
        
        public void ReportAchievementProgress(string achievementID, float progress)
        {
            ReportAchievementProgress(achievementID, progress, null);
        }

        public void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback)
        {
            // Progress arrives as a fraction and is sent as a percentage: 0.75 becomes 75.
            GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievementID, progress * 100, callback);
        }

        private void OnAuthentication(bool valid)
        {
            // Queued Login callbacks run before the persistent OnLoginEvent subscribers.
            LoginCallback.Dispatch(valid);
            LoginCallback = null;

            OnLoginEvent.Dispatch(valid);

            isAuthenticating = false;
        }
    }
}
