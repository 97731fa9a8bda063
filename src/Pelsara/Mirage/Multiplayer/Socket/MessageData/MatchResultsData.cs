/*
 * Match end message data: a win flag, a reason, rewards, per-player data keyed by string and a
 * quests array. RewardData holds spent, received and current amounts with an ad-upgrade flag.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Models;


namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class MatchResultsData
    {
        public bool winner;
        public ReasonType reason;
        public ReceivedRewardsData rewards;
        public Dictionary<string, OldPlayerData> players;
        public int[] quests;
    }

    public class RewardData
    {
        public int spent;
        public int received;
        public int current;
        public bool hasAdUpgrade;
    }
}
