// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform): Game Center is absent; its calls are logged.
namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
			Debug.Log("Game Center: achievement banner " + value);
		}

		public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope)
		{
			Debug.Log("Game Center: show leaderboard " + leaderboardID + " " + timeScope);
		}
	}
}
