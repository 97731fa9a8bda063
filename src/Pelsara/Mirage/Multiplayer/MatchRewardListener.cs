/*
 * Turns reward payloads into UserDataUpdate objects and match result messages into MatchEndData.
 * DataUpdate holds a current value plus received and spent amounts, from which the previous value
 * is derived. UserDataUpdate's constructor builds a reward list in three passes: positive resource
 * gains, one pack per chest, then card gains not already covered by chests. MatchRewardListener
 * fills in missing trophy data from the user data service, delegates reward parsing to
 * MessageDataUtility.ParseRewardsData, collects per-player data and builds a short reason text
 * seen from the local player's side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Models;

namespace Pelsara.Mirage.Multiplayer
{
    /// <summary>
    /// Immutable snapshot of one counted value after a change; nothing can modify it after
    /// construction, so callers replace it with a new instance instead.
    /// </summary>
    public class DataUpdate
    {
        private int current = 0;
        private int spent = 0;
        private int received = 0;
        private bool hasAdUpgrade = false;

        /// <summary>
        /// The parameter order is received before spent, which Copy and RemoveResources both
        /// follow.
        /// </summary>
        public DataUpdate(int current, int received, int spent, bool hasAdUpgrade)
        {
            this.current = current;
            this.received = received;
            this.hasAdUpgrade = hasAdUpgrade;
            this.spent = spent;
        }

        public int Current => current;

        /// <summary>
        /// Derived rather than stored: current 120, received 30 and spent 10 give Diff 20 and
        /// Previous 100.
        /// </summary>
        public int Previous => Current - Diff;

        public int Spent => spent;

        public int Received => received;

        public int Diff => received - spent;

        public bool HasAdUpgrade => hasAdUpgrade;

        public DataUpdate Copy()
        {
            return new DataUpdate(current, received, spent, hasAdUpgrade);
        }
    }

    /// <summary>
    /// Content is handed out by reference, and the UserDataUpdate constructor may add entries to
    /// it.
    /// </summary>
    public class ChestData
    {
        private string visualId;
        private Dictionary<string, int> content;
        private bool hasAdUpgrade;

        public ChestData(string visualId, Dictionary<string, int> content, bool hasAdUpgrade)
        {
            this.visualId = visualId;
            this.content = content;
            this.hasAdUpgrade = hasAdUpgrade;
        }

        public string VisualId => visualId;
        public Dictionary<string, int> Content => content;
        public bool HasAdUpgrade => hasAdUpgrade;
    }

    public class CardDataUpdate
    {
        private string cardId;
        private int newCurrentExperience;
        private int newLevel;

        public CardDataUpdate(string cardId, int newCurrentExperience, int newLevel)
        {
            this.cardId = cardId;
            this.newCurrentExperience = newCurrentExperience;
            this.newLevel = newLevel;
        }

        public string CardId => cardId;
        public int NewCurrentExperience => newCurrentExperience;
        public int NewLevel => newLevel;
    }

    /// <summary>
    /// Holds trophy, level, resource and card changes plus the reward list derived from them in the
    /// constructor; only RemoveResources changes it afterwards.
    /// </summary>
    public class UserDataUpdate
    {
        private DataUpdate trophyChange;
        private UserLevelData userLevel;
        private Dictionary<string, DataUpdate> resourceChanges;
        private Dictionary<string, DataUpdate> cardChanges;
        private List<Rewards.Reward> rewards;
        private List<ChestData> chestData;

        public UserDataUpdate(DataUpdate trophyChange, UserLevelData userLevelData, Dictionary<string, DataUpdate> resourceChanges, Dictionary<string, DataUpdate> cardChanges, List<ChestData> chestData)
        {
            this.trophyChange = trophyChange;
            this.chestData = chestData;
            this.userLevel = userLevelData;
            this.resourceChanges = resourceChanges;
            this.cardChanges = cardChanges;

            // Rewards are always a fresh list, so the property never returns null even when every
            // change dictionary is null.
            rewards = new List<Rewards.Reward>();

            if (resourceChanges != null)
            {
                foreach (string resourceId in resourceChanges.Keys)
                {
                    int amount = resourceChanges[resourceId].Received;
                    bool hasUpgrade = resourceChanges[resourceId].HasAdUpgrade;
                    // Only positive received amounts become rewards; spending alone produces none.
                    if (amount <= 0)
                    {
                        continue;
                    }
                    rewards.Add(new Rewards.ResourceReward(resourceId, amount, hasUpgrade));
                }
            }

            // Chests are only turned into pack rewards when cardChanges is non-null; without card
            // changes, chestData is ignored.
            if (cardChanges != null)
            {
                //Handle chests and other pack rewards
                Dictionary<string, int> chestCards = new Dictionary<string, int>();
                if (chestData != null)
                {
                    for (int i = 0; i < chestData.Count; i++)
                    {
                        ChestData thisChest = chestData[i];

                        //Special case where only one entry is declared as a chest, in that case all card rewards this iteration belong to that chest
                        if (chestData.Count == 1 && thisChest.Content.Count == 0)
                        {
                            // Each changed card is counted once, so the chest lists 1 of every
                            // card however many copies Received reports. This writes into the
                            // caller's ChestData, so a later constructor call with the same chest
                            // list sees non-empty content and skips this branch.
                            foreach (string cardId in cardChanges.Keys)
                            {
                                if (!chestCards.ContainsKey(cardId))
                                {
                                    // Placeholder only; the chest's count is added to chestCards
                                    // further down, in the same pass as chests that came with
                                    // contents.
                                    chestCards[cardId] = 0;
                                }
                                if (!thisChest.Content.ContainsKey(cardId))
                                {
                                    thisChest.Content[cardId] = 0;
                                }
                                thisChest.Content[cardId]++;
                            }
                        }

                        List<Rewards.CardReward> thisChestContent = new List<Rewards.CardReward>();

                        foreach (KeyValuePair<string, int> rewardCardData in thisChest.Content)
                        {
                            // Cards inside a pack never carry the ad upgrade flag; the flag sits
                            // on the pack reward built from the chest.
                            thisChestContent.Add(new Rewards.CardReward(rewardCardData.Key, rewardCardData.Value, false));
                        }

                        bool hasUpgrade = thisChest.HasAdUpgrade;

                        // Every chest yields exactly one pack with a count of 1, in the order of
                        // the chest list.
                        rewards.Add(new Rewards.PackReward(thisChest.VisualId, thisChestContent, 1, hasUpgrade));

                        //Record those card rewards for skipping in the next step
                        foreach (string cardId in thisChest.Content.Keys)
                        {
                            if (!chestCards.ContainsKey(cardId))
                            {
                                chestCards[cardId] = 0;
                            }
                            // Counts add up across chests, so a card appearing in two chests is
                            // subtracted once for their combined total.
                            chestCards[cardId] += thisChest.Content[cardId];
                        }
                    }
                }

                //Then handle card rewards
                foreach (string cardId in cardChanges.Keys)
                {
                    int amount = cardChanges[cardId].Received;

                    //Skip cards that were already rewarded as part of the above loop
                    if (chestCards.TryGetValue(cardId, out int cardCountFromChests))
                    {
                        // Only the surplus beyond what the chests delivered is shown as a loose
                        // card: received 5 with 3 in chests leaves a reward of 2, while 3 or more
                        // in chests leaves none.
                        amount -= cardCountFromChests;
                    }
                    if (amount <= 0)
                    {
                        continue;
                    }

                    bool hasUpgrade = cardChanges[cardId].HasAdUpgrade;

                    rewards.Add(new Rewards.CardReward(cardId, amount, hasUpgrade));
                }
            }
        }

        public int OldTrophyCount => trophyChange.Previous;

        public int NewTrophyCount => trophyChange.Current;

        /// <summary>
        /// Checks trophyChange for null before the two count properties read it; a change whose
        /// Diff is 0 still reports false.
        /// </summary>
        public bool HasTrophyChange => trophyChange != null && OldTrophyCount != NewTrophyCount;

        public UserLevelData UserLevel => userLevel;

        /// <summary>
        /// Runs the callback once per entry in dictionary enumeration order and does nothing when
        /// there are no resource changes.
        /// </summary>
        public void ForEachResourceChange(Action<string, DataUpdate> callback)
        {
            if (resourceChanges == null)
            {
                return;
            }

            foreach (KeyValuePair<string, DataUpdate> resourceChange in resourceChanges)
            {
                callback(resourceChange.Key, resourceChange.Value);
            }
        }

        public void ForEachCardChange(Action<string, DataUpdate> callback)
        {
            if (cardChanges == null)
            {
                return;
            }

            foreach (KeyValuePair<string, DataUpdate> cardChange in cardChanges)
            {
                callback(cardChange.Key, cardChange.Value);
            }
        }

        public List<Rewards.Reward> Rewards => rewards;

        /// <summary>
        /// Deep-copies the trophy, resource and card DataUpdates, but userLevel and the chest list
        /// are shared with this instance. The reward list is not copied; the constructor rebuilds
        /// it from the copied changes.
        /// </summary>
        public UserDataUpdate Copy()
        {
            DataUpdate trophyChangeCopy = this.trophyChange.Copy();
            Dictionary<string, DataUpdate> resourceChanges = new Dictionary<string, DataUpdate>();
            foreach (var resourcePair in this.resourceChanges)
            {
                resourceChanges[resourcePair.Key] = resourcePair.Value.Copy();
            }
            Dictionary<string, DataUpdate> cardChanges = new Dictionary<string, DataUpdate>();
            foreach (var cardPair in this.cardChanges)
            {
                cardChanges[cardPair.Key] = cardPair.Value.Copy();
            }
            return new UserDataUpdate(trophyChangeCopy, userLevel, resourceChanges, cardChanges, chestData);
        }

        /// <summary>
        /// Removes resources from the amount received and adjusts the rewards accordingly.
        /// </summary>
        public void RemoveResources(string resourceId, int amount)
        {
            // resourceId must already be in resourceChanges; the dictionary indexer throws
            // otherwise.
            DataUpdate resource = resourceChanges[resourceId];
            // Lowers Current and Received by the same amount and keeps Spent, so Previous does not
            // change: current 100, received 40, spent 0, removing 15 gives current 85, received
            // 25, previous still 60.
            resourceChanges[resourceId] = new DataUpdate(resource.Current - amount, resource.Received - amount, resource.Spent, resource.HasAdUpgrade);
            // Only the first ResourceReward with this id is adjusted.
            Rewards.ResourceReward rewardFound = rewards.OfType<Rewards.ResourceReward>().FirstOrDefault(r => r.Resource.Id == resourceId);
            if (rewardFound == null)
            {
                return;
            }
            rewards.Remove(rewardFound);

            //If cutting down does not go below zero, add the reduced reward back
            if (rewardFound.Amount - amount < 0)
            {
                return;
            }

            // The reduced reward goes to the end of the list without its ad upgrade flag, and a
            // result of exactly zero is still added: removing 15 from a reward of 40 adds a reward
            // of 25.
            rewards.Add(new Rewards.ResourceReward(resourceId, rewardFound.Amount - amount, false));
        }
    }

    public class PlayerData
    {
        private string playerId;
        private Dictionary<string, int> deck;
        private int rank;
        private int trophies;

        public PlayerData(string playerId, Dictionary<string, int> deck, int rank, int trophies)
        {
            this.playerId = playerId;
            this.deck = deck;
            this.rank = rank;
            this.trophies = trophies;
        }

        public string PlayerId => playerId;
        public Dictionary<string, int> Deck => deck;
        public int Rank => rank;
        public int Trophies => trophies;
    }

    public class MatchEndData
    {
        private UserDataUpdate userDataUpdate;
        private bool didWin;
        private string reason;
        private List<PlayerData> playerData;

        public MatchEndData(UserDataUpdate userDataUpdate, bool didWin, string reason, List<PlayerData> playerData)
        {
            this.userDataUpdate = userDataUpdate;
            this.didWin = didWin;
            this.reason = reason;
            this.playerData = playerData;
        }

        public UserDataUpdate UserDataUpdate => userDataUpdate;
        public bool DidWin => didWin;
        public string Reason => reason;
        public List<PlayerData> PlayerData => playerData;
    }

    public class MatchRewardListener : ServerMessageListener<MessageReceiveMatchResult, MatchEndData>
    {
        private ServiceReference<UserDataService> userDataService;

        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCH_RESULT;

        protected override bool ParseMessage(MessageReceiveMatchResult message, out MatchEndData matchEndData)
        {
            // Without matchResults there is nothing to build, and the listener reports failure
            // with a null result.
            if (message.matchResults == null)
            {
                matchEndData = null;
                return false;
            }
            // The fallback sets current and previous to the stored trophy count with a difference
            // of 0. It is written into the message object itself, so later readers of this same
            // object see the filled-in trophies.
            if (message.matchResults.rewards.trophies == null)
            {
                //When no trophy data is sent, fall back to the trophies from the user data
                TrophyRewardData trophies = new TrophyRewardData()
                {
                    current = userDataService.Reference.UserData.TrophyCount,
                    previous = userDataService.Reference.UserData.TrophyCount,
                    dif = 0
                };
                message.matchResults.rewards.trophies = trophies;
            }
            UserDataUpdate userDataUpdate = MessageDataUtility.ParseRewardsData(message.matchResults.rewards.trophies, message.matchResults.rewards.level, message.matchResults.rewards.resources, message.matchResults.rewards.cards, message.matchResults.rewards.chests);
            bool didWin = message.matchResults.winner;
            List<PlayerData> playerData = new List<PlayerData>();
            // One PlayerData per entry in players, in dictionary enumeration order.
            foreach (string playerId in message.matchResults.players.Keys)
            {
                playerData.Add(new PlayerData(playerId, message.matchResults.players[playerId].deck, message.matchResults.players[playerId].rank, message.matchResults.players[playerId].trophies));
            }
            // A ReasonType not listed in the switch leaves the reason empty.
            string reason = string.Empty;
            switch (message.matchResults.reason)
            {
                case ReasonType.Default:
                    // Phrased from the local player's side: for Default, a win gives "won" and a
                    // loss "opponent won"; for Conceded and Timeout, a win gives "opponent
                    // conceded" or "opponent timed out" and a loss gives the bare verb.
                    reason += (didWin ? string.Empty : "opponent ") + "won";
                    break;
                case ReasonType.Conceded:
                    reason += (didWin ? "opponent " : string.Empty) + "conceded";
                    break;
                case ReasonType.Timeout:
                    reason += (didWin ? "opponent " : string.Empty) + "timed out";
                    break;
            }
            matchEndData = new MatchEndData(userDataUpdate, didWin, reason, playerData);
            return true;
        }
    }
}
