/*
 * Reports player and economy events to the Kongregate analytics SDK, and keeps the running
 * counters and timestamps those events need in DataStorage under AnalyticsDataKey. Initialize
 * registers GetCommonProperties, which assembles the currency, match and ranking totals that the
 * SDK asks for. Each public method builds a string-to-object dictionary for one event and hands it
 * to StartPurchase, FinishPurchase or AddEvent. Match reporting depends on call order:
 * StartMatchmaking stamps the matchmaking start, GameplayStarts resets the turn count, stamps the
 * match start and bumps a played counter, and GameplayEnds reads those values back to compute
 * durations. The nested DeckStatistics summarises a deck for the end-of-match event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kongregate;
using Promises;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Data;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.Multiplayer.Ranking;
using UnityEngine;
using UnityEngine.Purchasing;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.IAP;

namespace Pelsara.Mirage.Analytics
{
    /// <summary>
    /// Has no fields of its own; all persistent state goes through the static DataStorage, so any
    /// instance reads and writes the same counters and timestamps.
    /// </summary>
    public class KongAnalyticsService
    {
        /// <summary>
        /// Only the method reference is registered, so the dictionary is rebuilt from the current
        /// stored values each time the SDK invokes the callback.
        /// </summary>
        public void Initialize()
        {
            KongregateAPI.GetAPI().Analytics.SetCommonPropsCallback(GetCommonProperties);
        }

        private Dictionary<string, object> GetCommonProperties()
        {
            // Tutorial completion is asked of CampaignService on every call rather than read from
            // DataStorage, so it reflects the live campaign state.
            CampaignService campaignService = ServiceLocator.Instance.GetService<CampaignService>();
            bool tutorialCompleted = campaignService.TutorialCampaignFinished();
            // Each numeric entry falls back to 0 and the two string entries fall back to null when
            // nothing is stored under the key; the int default makes GetData infer int as its
            // type.
            Dictionary<string, object> statistics = new Dictionary<string, object>
            {
                { "hard_currency_balance", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GemsBalance, 0) },
                { "hard_currency_bought", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GemsBought, 0) },
                { "hard_currency_earned", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GemsEarned, 0) },
                { "hard_currency_spent", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GemsSpent, 0) },
                { "soft_currency_balance", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GoldBalance, 0) },
                { "soft_currency_bought", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GoldBought, 0) },
                { "soft_currency_earned", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GoldEarned, 0) },
                { "soft_currency_spent", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GoldSpent, 0) },
                { "soft_currency_2_balance", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.WildcardBalance, 0) },
                { "soft_currency_2_bought", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.WildcardBought, 0) },
                { "soft_currency_2_earned", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.WildcardEarned, 0) },
                { "soft_currency_2_spent", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.WildcardSpent, 0) },
                { "num_ranked_played", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.RankedPlayed, 0) },
                { "num_ranked_won", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.RankedWon, 0) },
                { "num_casual_played", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.CasualPlayed, 0) },
                { "num_casual_won", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.CasualWon, 0) },
                { "num_campaign_played", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.CampaignPlayed, 0) },
                { "num_campaign_won", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.CampaignWon, 0) },
                { "player_level", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.UserLevel, 0) },
                { "tutorial_completed", tutorialCompleted },
                { "leaderboard_score", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.UserTrophies, 0) },
                { "leaderboard_rank", DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.UserRank, 0) },
                { "game_username", DataStorage<AnalyticsDataKey>.GetData<string>(AnalyticsDataKey.Username, null) },
                { "pelsara_id", DataStorage<AnalyticsDataKey>.GetData<string>(AnalyticsDataKey.UserId, null) }
            };
                LogFields(statistics);
            return statistics;
        }

        private void LogFields(Dictionary<string, object> fields)
        {
            string log = string.Join(";", fields.Select(x => x.Key + "=" + (x.Value == null ? "NULL" : x.Value.ToString())).ToArray());
        }

        /// <summary>
        /// Limited is checked first, so a limited product in the hard-currency category still
        /// reports as Special Offer; every other product outside that category reports as Card
        /// Pack.
        /// </summary>
        private string GetProductType(StoreProduct product)
        {
            if (product.Limited)
            {
                return "Special Offer";
            }
            else if (product.Category == ShopCategory.HardCurrency)
            {
                return "Rubies";
            }
            else
            {
                return "Card Pack";
            }
        }

        /// <summary>
        /// Opens a purchase with the SDK using the store-specific product id; PurchaseSuccessful,
        /// PurchaseUnsuccessful and PurchaseReceiptFailed each close it through FinishPurchase.
        /// </summary>
        public void StartPurchase(StoreProduct product, int quantity)
        {
            // context_of_offer is the enum name of the shop category, e.g. HardCurrency.
            Dictionary<string, object> statistics = new Dictionary<string, object>()
            {
                { "type", GetProductType(product) },
                { "context_of_offer", product.Category.ToString() }
            };

            LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.StartPurchase(product.IAPProduct.definition.storeSpecificId, quantity, statistics);
        }

        public void PurchaseSuccessful(StoreProduct product)
        {
            Dictionary<string, object> statistics = new Dictionary<string, object>()
            {
                { "type", GetProductType(product) },
                { "context_of_offer", product.Category.ToString() }
            };
            LogFields(statistics);

            // The IAP receipt is a JSON object whose Payload entry is itself a JSON string, so it
            // is parsed twice and the json and signature fields come from the inner object. A
            // missing key makes the dictionary indexer throw KeyNotFoundException before
            // FinishPurchase runs.
            Dictionary<string, object> receipt = Json.Deserialize(product.IAPProduct.receipt) as Dictionary<string, object>;
            Dictionary<string, object> payload = Json.Deserialize(receipt["Payload"] as string) as Dictionary<string, object>;

            string json = payload["json"] as string;
            string signature = payload["signature"] as string;

            // Only this success path passes the signature; the receipt-failure path sends the
            // inner json without one.
            KongregateAPI.GetAPI().Analytics.FinishPurchase("SUCCESS", json, statistics, signature);
        }

        /// <summary>
        /// Delegates to the Product overload, so both overloads send the same FAIL result and
        /// properties.
        /// </summary>
        public void PurchaseUnsuccessful(StoreProduct product, string reason = "")
        {
            PurchaseUnsuccessful(product.IAPProduct, reason);
        }

        /// <summary>
        /// The only property is the reason, which is also passed as the FinishPurchase data
        /// argument; with the default reason both are empty strings.
        /// </summary>
        public void PurchaseUnsuccessful(UnityEngine.Purchasing.Product product, string reason = "")
        {
            Dictionary<string, object> statistics = new Dictionary<string, object>()
            {
                { "fail_reason", reason }
            };

            LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", reason, statistics);
        }

        /// <summary>
        /// Parses the nested receipt the same way PurchaseSuccessful does, but sends only the
        /// product type and the inner json, with no category context and no signature.
        /// </summary>
        public void PurchaseReceiptFailed(StoreProduct product)
        {
            Dictionary<string, object> statistics = new Dictionary<string, object>()
            {
                { "type", GetProductType(product) }
            };

            LogFields(statistics);

            Dictionary<string, object> receipt = Json.Deserialize(product.IAPProduct.receipt) as Dictionary<string, object>;
            Dictionary<string, object> payload = Json.Deserialize(receipt["Payload"] as string) as Dictionary<string, object>;

            string json = payload["json"] as string;

            KongregateAPI.GetAPI().Analytics.FinishPurchase("RECEIPT_FAIL", json, statistics);
        }

        public void StartMatchmaking()
        {
            // Kept in DataStorage rather than a field, so CancelMatchmaking and GameplayStarts can
            // read it later, even from another instance.
            DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.TimeMatchmakingStarted, DateTime.Now);
        }

        public void CancelMatchmaking()
        {
            GameDataService gameDataService = ServiceLocator.Instance.GetService<GameDataService>();
            // Every type other than Campaign counts as PvP here, while GameplayStarts sets is_pvp
            // only for Ranked matches against an opponent that is not the cpu- form of the local
            // id.
            bool isPvp = gameDataService.GameType != GameType.Campaign;
            string mode = gameDataService.GameType.ToString();
            // If StartMatchmaking was never called, the start falls back to the default DateTime
            // value, so the elapsed time is very large. The int cast truncates toward zero, e.g.
            // 12.9 seconds becomes 12.
            int matchmakingTime = (int)(DateTime.Now - DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.TimeMatchmakingStarted, new DateTime())).TotalSeconds;

            Dictionary<string, object> statistics = new Dictionary<string, object>()
            {
                { "mode", mode },
                { "is_pvp", isPvp },
                { "matchmaking_time_seconds", matchmakingTime }
            };

            LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.AddEvent("matchmaking_cancelled", statistics);
        }

        public void GameplayStarts(MatchState matchState)
        {
            // GameplayEnds relies on this reset and timestamp for num_turns and length_seconds, so
            // they must happen at the start of every match.
            DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.GameTurns, 0);
            DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.TimeMatchStarted, DateTime.Now);

            GameDataService gameDataService = ServiceLocator.Instance.GetService<GameDataService>();
            CampaignService campaignService = ServiceLocator.Instance.GetService<CampaignService>();

            AnalyticsDataKey gamesPlayedKey = default(AnalyticsDataKey);
            switch (gameDataService.GameType)
            {
                case GameType.Casual:
                    gamesPlayedKey = AnalyticsDataKey.CasualPlayed; break;
                case GameType.Ranked:
                    gamesPlayedKey = AnalyticsDataKey.RankedPlayed; break;
                case GameType.Campaign:
                    gamesPlayedKey = AnalyticsDataKey.CampaignPlayed; break;
                case GameType.Trials:
                    break;
            }

            // Casual, Ranked and Campaign each have their own played counter. It is read with a
            // default of 0, incremented and written back, and GetCommonProperties reports these
            // totals.
            int gamesPlayed = DataStorage<AnalyticsDataKey>.GetData(gamesPlayedKey, 0);
            gamesPlayed++;
            DataStorage<AnalyticsDataKey>.SetData(gamesPlayedKey, gamesPlayed);

            // Mode starts as the GameType name. Stage depends on the type: Casual and Ranked use
            // the board id, Campaign uses the selected stage id, and any other type leaves it
            // empty.
            string playId = matchState.MatchID;
            string opponentId = matchState.RemotePlayer.Id;
            string mode = gameDataService.GameType.ToString();
            string stage = string.Empty;
            switch (gameDataService.GameType)
            {
                case GameType.Casual:
                case GameType.Ranked:
                    stage = matchState.GameBoard.BoardId;
                    break;
                case GameType.Campaign:
                    // Matches in the first campaign group are reported with mode FTUE instead of
                    // Campaign.
                    if (campaignService.SelectedGroup == campaignService.Groups[0])
                    {
                        mode = "FTUE";
                    }
                    stage = campaignService.SelectedStage.Id;
                    break;
            }


            bool isPvp = false;
            int matchMakingDuration = 0;
            // Only Ranked gets a matchmaking duration and a PvP flag; Campaign and every other
            // type fall to the default branch with 0 and false.
            switch (gameDataService.GameType)
            {
                case GameType.Campaign:
                default:
                    matchMakingDuration = 0;
                    isPvp = false;
                    break;
                case GameType.Ranked:
                    TimeSpan matchMakingTime = DateTime.Now - DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.TimeMatchmakingStarted, new DateTime());
                    matchMakingDuration = (int)matchMakingTime.TotalSeconds;
                    // An opponent id equal to cpu- followed by the local player id marks a
                    // computer opponent, e.g. local id abc against cpu-abc gives is_pvp false.
                    isPvp = (opponentId != "cpu-" + matchState.LocalPlayer.Id);
                    break;
            }

            // Opponent trophies and rank are taken from the match state as it stands when play
            // starts.
            Dictionary<string, object> statistics = new Dictionary<string, object>
            {
                { "play_id", playId },
                { "mode", mode },
                { "stage", stage },
                { "opponent_id", opponentId },
                { "is_pvp", isPvp },
                { "matchmaking_time_seconds", matchMakingDuration },
                { "opponent_leaderboard_score", matchState.RemotePlayer.Trophies },
                { "opponent_leaderboard_rank", matchState.RemotePlayer.Rank }
            };

            LogFields(statistics);

            KongregateAPI.GetAPI().Analytics.AddEvent("play_starts", statistics);
        }

        /// <summary>
        /// Expects GameplayStarts to have run for this match, because length_seconds and num_turns
        /// come from the timestamp and counter it stored.
        /// </summary>
        public void GameplayEnds(MatchEndData matchEndData, MatchState matchState)
        {
            GameDataService gameDataService = ServiceLocator.Instance.GetService<GameDataService>();
            CampaignService campaignService = ServiceLocator.Instance.GetService<CampaignService>();
            IDeckManager deckManager = ServiceLocator.Instance.GetService<IDeckManager>();
            ICardCollectionManager cardCollection = ServiceLocator.Instance.GetService<ICardCollectionManager>();
            IRankingService rankingService = ServiceLocator.Instance.GetService<IRankingService>();
            UserDataService userDataService = ServiceLocator.Instance.GetService<UserDataService>();

            // The win counter is incremented before the player lookups below, so it is updated
            // even when the event is later abandoned.
            if (matchEndData.DidWin)
            {
                AnalyticsDataKey gamesWonKey = default(AnalyticsDataKey);
                switch (gameDataService.GameType)
                {
                    case GameType.Casual:
                        gamesWonKey = AnalyticsDataKey.CasualWon; break;
                    case GameType.Ranked:
                        gamesWonKey = AnalyticsDataKey.RankedWon; break;
                    case GameType.Campaign:
                        gamesWonKey = AnalyticsDataKey.CampaignWon; break;
                    case GameType.Trials:
                        break;
                }
                int gamesWon = DataStorage<AnalyticsDataKey>.GetData(gamesWonKey, 0);
                gamesWon++;
                DataStorage<AnalyticsDataKey>.SetData(gamesWonKey, gamesWon);
            }

            string playId = matchState.MatchID;
            string playerId = matchState.LocalPlayer.Id;
            string opponentId = matchState.RemotePlayer.Id;
            string mode = gameDataService.GameType.ToString();
            string stage = string.Empty;
            switch (gameDataService.GameType)
            {
                case GameType.Casual:
                case GameType.Ranked:
                    stage = matchState.GameBoard.BoardId;
                    break;
                case GameType.Campaign:
                    if (campaignService.SelectedGroup == campaignService.Groups[0])
                    {
                        mode = "FTUE";
                    }
                    stage = campaignService.SelectedStage.Id;
                    break;
            }

            // Uses the same PvP rule as GameplayStarts: only Ranked matches whose opponent id is
            // not the cpu- form of the local id count.
            bool isPvp = false;
            switch (gameDataService.GameType)
            {
                case GameType.Campaign:
                default:
                    isPvp = false;
                    break;
                case GameType.Ranked:
                    isPvp = (opponentId != "cpu-" + matchState.LocalPlayer.Id);
                    break;
            }

            TimeSpan matchDuration = DateTime.Now - DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.TimeMatchStarted, new DateTime());
            int matchDurationSeconds = (int)matchDuration.TotalSeconds;
            int numberOfTurns = DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.GameTurns, 0);

            // Both players are matched by id in the end data. If either one is missing, an error
            // is logged and no play_ends event is sent.
            PlayerData playerData = matchEndData.PlayerData.Find(d => d.PlayerId == playerId);
            PlayerData opponentData = matchEndData.PlayerData.Find(d => d.PlayerId == opponentId);
            if (playerData == null || opponentData == null)
            {
                Debug.LogError("Error in doing the Gameplay Ends Analytics call, can't send it! " + playId + " " + playerId + " " + opponentId);
                return;
            }

            DeckStatistics deckStatistics = new DeckStatistics(playerData.Deck);
            DeckStatistics opponentDeckStatistics = new DeckStatistics(opponentData.Deck);

            // The change is end-data trophies minus match-state trophies, e.g. 1200 and 1170 give
            // 30.
            int trophyChange = playerData.Trophies - matchState.LocalPlayer.Trophies;
            // Subtracting the change again gives back the match-state trophy count, so rankChange
            // is the rank for that count minus the end-data rank, e.g. rank 12 for 1170 trophies
            // and end rank 10 give 2.
            int rankChange = rankingService.GetRankForTrophyCount(playerData.Trophies - trophyChange) - playerData.Rank;

            int opponentTrophyChange = opponentData.Trophies - matchState.RemotePlayer.Trophies;
            int opponentRankChange = rankingService.GetRankForTrophyCount(opponentData.Trophies - opponentTrophyChange) - opponentData.Rank;

            // pause_time_seconds is always sent as 0. end_type is the MatchEndData reason object
            // as it is, and was_starting_player compares the starting player's id with the local
            // id.
            Dictionary<string, object> statistics = new Dictionary<string, object>
            {
                { "play_id", playId },
                { "mode", mode },
                { "stage", stage },
                { "is_pvp", isPvp },
                { "length_seconds", matchDurationSeconds },
                { "pause_time_seconds", 0 },
                { "end_type", matchEndData.Reason },
                { "num_turns", numberOfTurns },

                { "was_starting_player", matchState.StartingPlayer.Id == playerId },
                { "deck_composition", deckStatistics.DeckComposition },
                { "average_card_level",  deckStatistics.AverageCardLevel },
                { "average_mana",  deckStatistics.AverageManaCost },
                { "card_level_distribution", deckStatistics.LevelDistribution },
                { "card_rarity_distribution", deckStatistics.RarityDistribution },

                { "leaderboard_score_change", trophyChange },
                { "leaderboard_rank_change", rankChange },

                { "opponent_id", opponentId },
                { "opponent_deck_composition", opponentDeckStatistics.DeckComposition },
                { "opponent_average_card_level",  opponentDeckStatistics.AverageCardLevel },
                { "opponent_average_mana",  opponentDeckStatistics.AverageManaCost },
                { "opponent_card_level_distribution", opponentDeckStatistics.LevelDistribution },
                { "opponent_card_rarity_distribution", opponentDeckStatistics.RarityDistribution },

                { "opponent_leaderboard_score", matchState.RemotePlayer.Trophies },
                { "opponent_leaderboard_rank", matchState.RemotePlayer.Rank },
                { "opponent_leaderboard_score_change", opponentTrophyChange },
                { "opponent_leaderboard_rank_change", opponentRankChange }
            };

            LogFields(statistics);

            KongregateAPI.GetAPI().Analytics.AddEvent("play_ends", statistics);
        }

        /// <summary>
        /// Forwards the four arguments unchanged as one tutorial_step_ends event.
        /// </summary>
        public void TutorialStepEnds(string type, string description, int step, bool isFinal)
        {
            Dictionary<string, object> statistics = new Dictionary<string, object>
            {
                { "tutorial_type", type },
                { "description", description },
                { "step_number", step },
                { "is_final", isFinal }
            };

            LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", statistics);
        }

        /// <summary>
        /// Sends nothing when the update carries no rewards. Only Campaign and Ranked produce
        /// economy events; Casual and Trials rewards are not reported.
        /// </summary>
        public void MatchRewardGained(UserDataUpdate userDataUpdate)
        {
            if (userDataUpdate.Rewards.IsEmpty())
            {
                return;
            }

            GameDataService gameDataService = ServiceLocator.Instance.GetService<GameDataService>();
            CampaignService campaignService = ServiceLocator.Instance.GetService<CampaignService>();
            IRankingService rankingService = ServiceLocator.Instance.GetService<IRankingService>();

            string summary = "-";
            string offerId = string.Empty;
            string context = string.Empty;

            switch (gameDataService.GameType)
            {
                case GameType.Campaign:
                    // The first campaign group is labelled FTUX Milestone and any other group
                    // Campaign Milestone.
                    if (campaignService.SelectedGroup == campaignService.Groups[0])
                    {
                        summary = "FTUX Milestone";
                    }
                    else
                    {
                        summary = "Campaign Milestone";
                    }
                    // offerId is the group index, a hyphen, then the stage index within that
                    // group, e.g. group 1 stage 4 gives 1-4 and context milestone-1-4.
                    offerId = campaignService.Groups.IndexOf(campaignService.SelectedGroup) + "-" + campaignService.SelectedGroup.Stages.IndexOf(campaignService.SelectedStage);
                    context = "milestone-" + offerId;

                    EconomyTransaction(summary, context, "Battle Completion", userDataUpdate);
                    break;
                case GameType.Ranked:
                    // The fixed ranked gold reward is reported on its own, through a separate
                    // update that holds only a gold entry sized by GetDefaultRankedReward.
                    IResourceService resourceService = ServiceLocator.Instance.GetService<IResourceService>();
                    Gold gold = resourceService.GetResource<Gold>();
                    int rankedReward = GeneralConfig.GetDefaultRankedReward();
                    UserDataUpdate rankedRewardDataUpdate = new UserDataUpdate(null, null, new Dictionary<string, DataUpdate> { { gold.Id, new DataUpdate(0, rankedReward, 0, true) } }, new Dictionary<string, DataUpdate>(), null);

                    summary = "Ranked Reward";
                    EconomyTransaction(summary, context, "Battle Completion", rankedRewardDataUpdate);

                    // Works on a copy, so removing the ranked gold leaves userDataUpdate
                    // untouched; anything left after the removal is treated as a milestone reward.
                    UserDataUpdate newRewards = userDataUpdate.Copy();
                    newRewards.RemoveResources(gold.Id, rankedReward);
                    if (!newRewards.Rewards.IsEmpty())
                    {
                        summary = "Ranked Milestone";
                        // The milestone id is the rank for the trophy count after the match.
                        offerId = rankingService.GetRankForTrophyCount(userDataUpdate.NewTrophyCount).ToString();
                        context = "milestone-" + offerId;

                        EconomyTransaction(summary, context, "Battle Completion", userDataUpdate);
                    }
                    break;
                case GameType.Casual:
                case GameType.Trials:
                    break;
            }
        }

        /// <summary>
        /// Builds one economy_transactions event. Card gains are appended to the summary, and
        /// resource differences are split into the three tracked currencies.
        /// </summary>
        public void EconomyTransaction(string type, string summary, string context, UserDataUpdate userDataUpdate)
        {
            IResourceService resourceService = ServiceLocator.Instance.GetService<IResourceService>();

            // A null summary becomes empty so the Length checks below cannot fail on null.
            summary = string.IsNullOrEmpty(summary) ? string.Empty : summary;
            string cardsGained = string.Empty;
            userDataUpdate.ForEachCardChange((cardId, dataUpdate) => {
                // Only cards with a positive Received count are listed, as id-count pairs
                // separated by commas.
                if (dataUpdate.Received <= 0) { return; }

                cardsGained += cardsGained.Length  > 0 ? "," : string.Empty;
                cardsGained += cardId + "-" + dataUpdate.Received;
            });
            if (cardsGained.Length > 0)
            {
                // The card list goes after a colon when a summary exists. For example, summary
                // Ranked Reward with card a gaining 2 and card b gaining 1 gives Ranked
                // Reward:a-2,b-1; with an empty summary only a-2,b-1 remains.
                summary = string.Format("{0}{1}{2}", summary, summary.Length > 0 ? ":" : string.Empty, cardsGained);
            }

            int gemsChange = 0;
            int goldChange = 0;
            int wildcardChange = 0;
            // Each currency field is assigned rather than summed, so if several changes map to one
            // currency the last one visited wins. Resources that are not Gold, Gems or WildCard
            // are ignored, and a currency with no change stays 0.
            userDataUpdate.ForEachResourceChange((resourceId, dataUpdate) => {
                if (resourceService.GetResource(resourceId) is Gold)
                {
                    goldChange = dataUpdate.Diff;
                }
                else if (resourceService.GetResource(resourceId) is Gems)
                {
                    gemsChange = dataUpdate.Diff;
                }
                else if (resourceService.GetResource(resourceId) is WildCard)
                {
                    wildcardChange = dataUpdate.Diff;
                }
            });


            Dictionary<string, object> statistics = new Dictionary<string, object>
            {
                { "type", type },
                { "resources_summary", summary },
                { "hard_currency_change", gemsChange },
                { "soft_currency_change", goldChange },
                { "soft_currency_2_change", wildcardChange },
                { "context_of_offer", context }
            };

            LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.AddEvent("economy_transactions", statistics);
        }

        /// <summary>
        /// Sends ad_start at once, then sends ad_end with the same property dictionary when the
        /// promise's Done callback runs.
        /// </summary>
        public void AdStart(IPromise promise, string type, string context, string reward)
        {
            Dictionary<string, object> statistics = new Dictionary<string, object>()
            {
                { "ad_type", type },
                { "context_of_offer", context },
                { "reward", reward }
            };

            LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.AddEvent("ad_start", statistics);
            promise.Done(() => {
                KongregateAPI.GetAPI().Analytics.AddEvent("ad_end", statistics);
            });
        }

        public void LoadingEnds(string type)
        {
            // Elapsed time since the TimeLoadingStarted value in DataStorage, in whole
            // milliseconds; if nothing was stored, the default DateTime makes the result very
            // large.
            TimeSpan loadingTime = DateTime.Now - DataStorage<AnalyticsDataKey>.GetData(AnalyticsDataKey.TimeLoadingStarted, new DateTime());
            int loadingTimeMilliseconds = (int)loadingTime.TotalMilliseconds;

            Dictionary<string, object> statistics = new Dictionary<string, object>
            {
                { "load_time_ms", loadingTimeMilliseconds },
                { "loading_type", type }
            };

            LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.AddEvent("loading_ends", statistics);
        }

        /// <summary>
        /// Forwards window, panel, origin and result as one nav_actions event; result defaults to
        /// an empty string.
        /// </summary>
        public void NavigationAction(string window, string panel, string origin, string result = "")
        {
            Dictionary<string, object> statistics = new Dictionary<string, object>
            {
                { "nav_element_name", window },
                { "sub_nav_element_name", panel },
                { "origin", origin },
                { "result", result }
            };
                LogFields(statistics);
            KongregateAPI.GetAPI().Analytics.AddEvent("nav_actions", statistics);
        }

        /// <summary>
        /// Summarises one deck for play_ends: a composition string of id-level pairs, the average
        /// level and mana cost, and comma-joined counts per level and per rarity.
        /// </summary>
        private class DeckStatistics
        {
            private string deckComposition = string.Empty;
            public string DeckComposition
            {
                get { return deckComposition; }
            }

            private float averageCardLevel;
            public float AverageCardLevel
            {
                get { return averageCardLevel; }
            }


            private float averageManaCost;
            public float AverageManaCost
            {
                get { return averageManaCost; }
            }

            private string levelDistribution = string.Empty;
            public string LevelDistribution
            {
                get { return levelDistribution; }
            }

            private string rarityDistribution = string.Empty;
            public string RarityDistribution
            {
                get { return rarityDistribution; }
            }

            /// <summary>
            /// Only the dictionary keys are read, so each distinct card id counts once whatever its
            /// value. Levels for both decks come from the ICardCollectionManager service, and a
            /// card that service does not return counts as level 1.
            /// </summary>
            public DeckStatistics(Dictionary<string, int> deck)
            {
                ICardCollectionManager cardCollection = ServiceLocator.Instance.GetService<ICardCollectionManager>();
                ICardConfigManager cardConfigManager = ServiceLocator.Instance.GetService<ICardConfigManager>();

                // levelCounter covers levels 1 to 5 at indices 0 to 4, and rarityCounter covers
                // four rarities by their integer value; a level or rarity outside those ranges
                // throws IndexOutOfRangeException.
                int[] levelCounter = new int[5];
                int[] rarityCounter = new int[4];

                foreach (string cardId in deck.Keys)
                {
                    CollectionCard collectionCard = cardCollection.GetCard(cardId);
                    CardTemplate template = cardConfigManager.GetCardTemplate(cardId);

                    int cardLevel = collectionCard == null ? 1 : collectionCard.Level;

                    deckComposition += deckComposition.Length > 0 ? "," : string.Empty;
                    deckComposition += cardId + "-" + cardLevel;

                    averageCardLevel += cardLevel;
                    levelCounter[cardLevel - 1]++;

                    averageManaCost += template.ManaCost;

                    rarityCounter[(int)template.Rarity]++;
                }

                // Each average is a sum divided by the number of distinct ids, e.g. levels 1, 3
                // and 5 give 3. An empty deck divides a float 0 by 0 and yields NaN.
                averageCardLevel /= deck.Count;
                averageManaCost /= deck.Count;

                // Distributions list the counts in index order, e.g. levels 1, 1 and 3 give
                // 2,0,1,0,0.
                levelDistribution = string.Join(",",
                                            (levelCounter.Select(value => value.ToString())).ToArray());
                rarityDistribution = string.Join(",",
                                            (rarityCounter.Select(value => value.ToString())).ToArray());
            }
        }
    }
}
