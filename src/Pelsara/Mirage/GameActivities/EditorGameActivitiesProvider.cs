/*
 * Answers the game activities calls in the Unity editor without any platform. Nothing is shown,
 * the player is never logged in, and every operation that takes a callback answers it at once with
 * false. Achievement reports are also written to the log.
 */
namespace Pelsara.Mirage.GameActivities
{
    using System;
    using UnityEngine;

    public class EditorGameActivitiesProvider : IGameActivitiesProvider
    {
        public event Action<bool> OnLoginEvent;

        public void LoadAchievements(Action<UnityEngine.SocialPlatforms.IAchievement[]> onAchievementsLoaded)
        {
        }

        public string LeaderboardID { get { return string.Empty; } }

        public bool IsLoggedIn { get { return false; } }

        public bool IsAuthenticating { get { return false; } }

        /// <summary>
        /// Takes no callback, so nothing is reported back.
        /// </summary>
        public void Login()
        {
        }

        /// <summary>
        /// Failure is reported synchronously, before Login returns.
        /// </summary>
        public void Login(Action<bool> callback)
        {
            callback.Dispatch(false);
        }

        public void ShowLeaderboard()
        {
        }

        public void ShowAchievements()
        {
        }

        public void SubmitScore(long score)
        {
            SubmitScore(score, null);
        }

        public void SubmitScore(long score, Action<bool> callback)
        {
            callback.Dispatch(false);
        }

        /// <summary>
        /// Logs the ID and the raw fraction, then reports failure.
        /// </summary>
        public void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback)
        {
            Debug.Log("Can't report Achievement " + achievementID + " progress: " + progress + " on Editor");

            callback.Dispatch(false);
        }
        public void ReportAchievementProgress(string achievementID, float progress)
        {
            ReportAchievementProgress(achievementID, progress, null);
        }
    }
}
