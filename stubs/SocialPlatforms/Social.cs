// Stand-in for the Unity engine (UnityEngine.Social): the social platform of the device's local user; it keeps the achievement progress
// each signed-in user reports, as the platform's account does, and logs the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser user = new StandInLocalUser();

		private static readonly Dictionary<string, Dictionary<string, double>> progressOfUsers = new Dictionary<string, Dictionary<string, double>>();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		// The achievements the local user has reported so far, with their progress.
		internal static string ReportedAchievements
		{
			get { return string.Join(", ", Progress.Select(p => p.Key + " " + p.Value.ToString("0.##") + "%")); }
		}

		private static Dictionary<string, double> Progress
		{
			get
			{
				if (!progressOfUsers.ContainsKey(user.id))
				{
					progressOfUsers[user.id] = new Dictionary<string, double>();
				}
				return progressOfUsers[user.id];
			}
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Social platform: show achievements: " + ReportedAchievements);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social platform: report score " + score + " to " + board);
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social platform: report progress " + progress + " of " + achievementID);
			if (user.authenticated)
			{
				Progress[achievementID] = progress;
			}
			if (callback != null)
			{
				callback(user.authenticated);
			}
		}
	}
}
