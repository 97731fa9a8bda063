/*
 * Contract for a platform game-services login, with leaderboard and achievement screens, score
 * submission and achievement progress reports. The callback overloads report a bool result.
 */
namespace Pelsara.Mirage.GameActivities
{
	using System;

	public interface IGameActivitiesProvider
	{
		event Action<bool> OnLoginEvent;

		string LeaderboardID { get; }

		bool IsLoggedIn { get; }

		bool IsAuthenticating { get; }

		void Login(Action<bool> targetCallback = null);

		void ShowLeaderboard();

		void ShowAchievements();

		void SubmitScore(long score);

		void SubmitScore(long score, Action<bool> callback);

		void ReportAchievementProgress(string achievementID, float progress);

		void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback);
	}
}
