/*
 * Ranks built from server startup data: trophy thresholds per rank, rewards per rank, and an event
 * when ranks reset.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Rewards;

namespace Pelsara.Mirage.Multiplayer.Ranking
{
	public interface IRankingService
	{
		event Action OnRankResetEvent;

		DateTime ResetTime { get; }

		int LowestRank { get; }

		void Initialize(ServerStartupData startupData);

		List<KeyValuePair<int, RewardCollection>> GetRewardList();

		int GetRankForTrophyCount(int trophyCount);

		int GetMinTrophiesForRank(int rank);
	}
}
