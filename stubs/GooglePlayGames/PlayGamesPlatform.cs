// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): no service; it signs in the social platform's local user
// (UnityEngine.Social), which keeps the reports, and logs its screens, the achievements with the progress reported so far.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get { return instance; }
		}

		public static PlayGamesPlatform Activate()
		{
			Debug.Log("Google Play Games: activated");
			return instance;
		}

		public ILocalUser localUser
		{
			get { return Social.localUser; }
		}

		public bool IsAuthenticated()
		{
			return localUser.authenticated;
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(new IAchievement[0]);
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Google Play Games: show leaderboard");
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Google Play Games: show achievements: " + Social.ReportedAchievements);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Social.ReportScore(score, board, callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Social.ReportProgress(achievementID, progress, callback);
		}
	}
}
