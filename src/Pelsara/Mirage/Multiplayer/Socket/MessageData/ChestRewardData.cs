/*
 * Chest reward message data; visualIds defaults to an empty array rather than null.
 */
using System.Collections.Generic;

namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class ChestRewardData
    {
        public Dictionary<string, int>[] contents;
        public bool[] hasAdUpgrades;
        public string[] visualIds = new string[0];
    }
}
