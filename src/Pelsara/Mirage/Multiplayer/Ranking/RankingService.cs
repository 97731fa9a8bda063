/*
 * Holds the rank table from the server's startup data and fires the reset event on schedule;
 * Initialize must run once before any other member is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Rewards;
using UnityEngine;

namespace Pelsara.Mirage.Multiplayer.Ranking
{
	public class RankingService : IRankingService
	{
		public event Action OnRankResetEvent;

		bool initialized;

		Dictionary<int, int> minTrophiesByRank;

		Dictionary<int, RewardCollection> rewardsByRank;

		DateTime resetTime;

		public DateTime ResetTime
		{
			get { return resetTime; }
		}

		public int LowestRank
		{
			// The largest key is the lowest rank; an empty table throws.
			get { return minTrophiesByRank.Keys.Max(); }
		}

		public void Initialize(ServerStartupData startupData)
		{
			if (initialized)
			{
				Debug.LogWarning("The service was already initialized.");
				return;
			}

			minTrophiesByRank = new Dictionary<int, int>(startupData.RanksConfig);
			rewardsByRank = new Dictionary<int, RewardCollection>(startupData.RankRewards);

			resetTime = DateTimeExtensions.FromUnixTimestamp(startupData.TimerConfig.rankReset);
			DateTime serverTime = DateTimeExtensions.FromUnixTimestamp(startupData.TimerConfig.current);
			// The delay uses server time, not the device clock; e.g. a reset 3600 s past server
			// time fires in 3600 s.
			Routine.WaitForSeconds((float)(resetTime - serverTime).TotalSeconds, OnRankReset);

			initialized = true;
		}

		public List<KeyValuePair<int, RewardCollection>> GetRewardList()
		{
			return rewardsByRank.ToList();
		}

		public int GetRankForTrophyCount(int trophyCount)
		{
			// Starts at the lowest rank and takes the smallest rank number whose minimum is met;
			// e.g. {1:100, 2:50, 3:0} with 60 trophies gives 2.
			int rank = LowestRank;
			foreach (KeyValuePair<int, int> minTrophies in minTrophiesByRank)
			{
				if (minTrophies.Value <= trophyCount && minTrophies.Key < rank)
				{
					rank = minTrophies.Key;
				}
			}
			return rank;
		}

		public int GetMinTrophiesForRank(int rank)
		{
			int minTrophies;
			if (!minTrophiesByRank.TryGetValue(rank, out minTrophies))
			{
				// -1 marks a rank that is absent from the table.
				return -1;
			}
			return minTrophies;
		}

		void OnRankReset()
		{
			OnRankResetEvent.Dispatch();
		}
	}
}
