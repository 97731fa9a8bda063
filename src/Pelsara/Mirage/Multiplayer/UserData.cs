/*
 * Holds the player's profile values and mirrors most changes into the analytics data store. The
 * constructor and the update methods for name, rank, trophies and level write to
 * `DataStorage<AnalyticsDataKey>`. Name, rank and level changes also dispatch their public change
 * actions. Experience, base HP and the highest rank are only stored.
 */
using System;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Data;

namespace Pelsara.Mirage.Multiplayer
{
	public class UserData
	{
		private string userId = string.Empty;
		private string displayName = string.Empty;

		private int level;
		private int experience;
		private int baseHP;
		private int trophyCount;
		private int rank;
		/// <summary>
		/// Starts at `int.MaxValue` so that the first rank passed to `UpdateRank` is always
		/// recorded as the season best.
		/// </summary>
		private int seasonRank = int.MaxValue;

		/// <summary>
		/// These are public delegate fields: subscribers attach with `+=`, while assigning with `=`
		/// replaces every existing subscriber.
		/// </summary>
		public Action<string> OnDisplayNameChanged;
		public Action<int> OnRankChanged;
		public Action<int> OnLevelChanged;

		public UserData(string userId, string displayName)
		{
			this.userId = userId;
			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.UserId, userId);
			this.displayName = displayName;
			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.Username, displayName);
		}

		public string UserID
		{
			get
			{
				return userId;
			}
		}
		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}
		public int Level
		{
			get
			{
				return level;
			}
		}
		public int Experience
		{
			get
			{
				return experience;
			}
		}
		public int BaseHP
		{
			get
			{
				return baseHP;
			}
		}
		public int TrophyCount
		{
			get
			{
				return trophyCount;
			}
		}
		public int Rank
		{
			get
			{
				return rank;
			}
		}
		public int SeasonRank
		{
			get
			{
				return seasonRank;
			}
		}

		public void UpdateUserName(string newUserName)
		{
			this.displayName = newUserName;
			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.Username, displayName);
			OnDisplayNameChanged.Dispatch(newUserName);
		}

		public void UpdateRank(int newRank)
		{
			rank = newRank;

			// A lower number counts as better here. Example: from `int.MaxValue`, `UpdateRank(50)`
			// sets `seasonRank` to 50. `UpdateRank(60)` keeps it at 50, and `UpdateRank(20)`
			// lowers it to 20.
			if (rank < seasonRank)
			{
				UpdateHighestRank(newRank);
			}

			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.UserRank, rank);
			OnRankChanged.Dispatch(rank);
		}

		/// <summary>
		/// Assigns without comparing, so calling this directly can raise the stored best as well as
		/// lower it.
		/// </summary>
		public void UpdateHighestRank(int highestRank)
		{
			this.seasonRank = highestRank;
		}

		public void UpdateTrophyCount(int newTrophyCount)
		{
			trophyCount = newTrophyCount;
			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.UserTrophies, trophyCount);
		}

		public void UpdateLevel(int newLevel)
		{
			level = newLevel;
			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.UserLevel, level);
			OnLevelChanged.Dispatch(level);
		}

		public void UpdateExperience(int experience)
		{
			this.experience = experience;
		}

		public void UpdateBaseHP(int baseHP)
		{
			this.baseHP = baseHP;
		}
	}
}
