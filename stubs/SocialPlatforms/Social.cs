// Stand-in for the Unity engine (UnityEngine.Social): the social platform is absent; reports are logged and answer false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser user = new StandInLocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Social platform: show achievements");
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
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
