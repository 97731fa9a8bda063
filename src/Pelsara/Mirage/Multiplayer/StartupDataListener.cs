/*
 * Builds a ServerStartupData snapshot from the server's startup socket message. When the server
 * sends a config, it is cached in PlayerPrefs as JSON with its hash. When it does not, the cached
 * JSON is loaded back into message.config, so later steps read message.config the same way on both
 * paths. A fixed sequence of private Parse methods then copies or converts each section of the
 * message into the snapshot.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using Pelsara.Framework.External;

using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Network;
using Pelsara.Mirage.Multiplayer.Trials;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
    public class StartupDataListener : ServerMessageListener<MessageReceiveStartupData, ServerStartupData>
    {
        /// <summary>
        /// PlayerPrefs key for the hash that came with the last config received; it is written only
        /// together with CONFIG_JSON.
        /// </summary>
        public const string CONFIG_HASH = "MIRAGE_CONFIG_HASH";
        /// <summary>
        /// PlayerPrefs key for the cached config serialized as JSON, read back whenever the server
        /// omits the config.
        /// </summary>
        public const string CONFIG_JSON = "MIRAGE_CONFIG_JSON";

        protected override SocketReceiveMessageType socketMessageType
        {
            get { return SocketReceiveMessageType.STARTUP_DATA; }
        }

        protected override bool ParseMessage(MessageReceiveStartupData message, out ServerStartupData startupData)
        {
            // A fresh snapshot is filled on every call; nothing from an earlier message carries
            // over.
            startupData = new ServerStartupData();

            //Update config if it was sent
            startupData.ConfigHash = message.hash;
            // The hash is copied into the snapshot even when no config comes with it.
            if(message.config != null)
            {
                Debug.Log("SERVER_STARTUP_DATA: New config sent, overwriting local config...");

                // The hash is stored only alongside a new config, so the cached hash and the
                // cached JSON change together.
                PlayerPrefs.SetString(CONFIG_HASH, message.hash);

                //Create new JSON and save it
                string json = JsonWrapperExt.ToJson(message.config, false);
                PlayerPrefs.SetString(CONFIG_JSON, json);
            }
            else
            {
                Debug.Log("SERVER_STARTUP_DATA: No new config sent, using local config...");
                //Load config from cache
                string json = PlayerPrefs.GetString(CONFIG_JSON);
                // message.config is filled by ref from the cache, so every Parse method below can
                // use it on this branch too.
                JsonWrapperExt.FromJson(json, ref message.config);
            }

            // Order matters here: ParseCardTemplates must run before ParseUserCollection and
            // ParseUserDecks, because both search startupData.CardTemplates.
            ParseTrialModifiers(message, startupData);
            ParseCardTemplates(message, startupData);
            ParseGeneralConfig(message, startupData);
            ParseRanksConfig(message, startupData);
            ParseCampaignConfig(message, startupData);
            ParseQuestConfig(message, startupData);
            ParseUserCollection(message, startupData);
            ParseUserDecks(message, startupData);
            ParseUserResources(message, startupData);
            ParseUserProfileData(message, startupData);
            ParseUserTrialProgress(message, startupData);
            ParseUserCampaignProgress(message, startupData);
            ParseUserQuestProgress(message, startupData);
            ParseMaintenanceWindow(message, startupData);
            ParseShopConfig(message, startupData);
            ParseTimerConfig(message, startupData);

            startupData.Localization = message.localization;
            startupData.ActiveMatchID = message.activeMatchId;

            // Returns true whenever parsing finishes; a missing section, such as a null list read
            // through .Count, throws rather than producing false.
            return true;
        }

        private void ParseTimerConfig(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            startupData.TimerConfig = message.timers;
        }

        private void ParseRanksConfig(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            //ParseRankConfig
            Dictionary<int, int> ranksConfig = new Dictionary<int, int>();
            Dictionary<int, RewardCollection> rankRewards = new Dictionary<int, RewardCollection>(); 
            // Entries are keyed by rank number, so a rank listed twice keeps the last entry. For
            // example, ranks {1, minTrophy 0} and {2, minTrophy 100} give RanksConfig {1:0,
            // 2:100}.
            for (int i = 0; i < message.config.ranks.Count; i++)
            {
                ranksConfig[message.config.ranks[i].rank] = message.config.ranks[i].minTrophy;
                rankRewards[message.config.ranks[i].rank] = new RewardCollection(message.config.ranks[i].rewards);
            }

            startupData.RankRewards = rankRewards;
            startupData.RanksConfig = ranksConfig;
        }

        private void ParseTrialModifiers(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            //Format modifier strings
            List<string> modifiers = new List<string>();
            for (int i = 0; i < modifiers.Count; i++)
            {
                modifiers[i] = modifiers[i].Replace('-', ' ');
                modifiers[i] = modifiers[i].Substring(0, 1).ToUpper() + modifiers[i].Substring(1, modifiers[i].Length - 1);
            }

            startupData.TrialModifiers = modifiers;
        }

        private void ParseCardTemplates(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            List<CardTemplateData> configCardTemplates = new List<CardTemplateData>();
            // The four lists are concatenated in the order units, heroes, spells, buildings, and
            // CardTemplates keeps that order. Cast throws if an element is not a CardTemplateData.
            configCardTemplates.AddRange(message.config.cards.units.Cast<CardTemplateData>());
            configCardTemplates.AddRange(message.config.cards.heroes.Cast<CardTemplateData>());
            configCardTemplates.AddRange(message.config.cards.spells.Cast<CardTemplateData>());
            configCardTemplates.AddRange(message.config.cards.buildings.Cast<CardTemplateData>());

            //Create CardTemplates from CardTemplateData
            List<CardTemplate> cardTemplates = new List<CardTemplate>();
            for (int i = 0; i < configCardTemplates.Count; i++)
            {
                // Each entry is converted one-for-one, so CardTemplates has as many items as the
                // four lists combined.
                cardTemplates.Add(MessageDataUtility.ParseCardTemplateData(configCardTemplates[i]));
            }

            startupData.CardTemplates = cardTemplates;
        }

        private void ParseGeneralConfig(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            startupData.GeneralConfig = message.config.general;
            // The version comes from the message itself, not the config, so it is set even when
            // the config was loaded from the cache.
            startupData.ServerVersion = message.version;
        }

        private void ParseCampaignConfig(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            startupData.CampaignConfig = message.config.campaign;
        }

        private void ParseQuestConfig(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            startupData.QuestConfig = message.config.quests;
        }

        private void ParseMaintenanceWindow(MessageReceiveStartupData message,
            ServerStartupData startupData)
        {
            // Needs at least two entries: index 0 is the start and index 1 the end. Otherwise
            // MaintenanceWindow is left unset, and any extra entries are ignored.
            if (message.maintenance == null || message.maintenance.Length < 2)
            {
                return;
            }

            startupData.MaintenanceWindow = new MaintenanceWindow(message.maintenance[0], message.maintenance[1]);
        }

        private void ParseShopConfig(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            //ShopConfig
            Dictionary<string, IProduct> shopConfig = new Dictionary<string, IProduct>();
            foreach (var key in message.config.shop.Keys)
            {
                ProductConfigData data = message.config.shop[key];
                IProduct product = null;
                // The product class is chosen by transaction type.
                switch (data.type)
                {
                    case TransactionType.ShopTransaction:
                        product = new ShopProduct(key, data);
                        break;
                    case TransactionType.StoreTransaction:
                        product = new StoreProduct(key, data);
                        break;
                }
                // A type matching neither case still stores the key, but with a null product.
                shopConfig[key] = product;
            }

            startupData.ShopConfig = shopConfig;
        }

        private void ParseUserCollection(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            //UserCollection
            List<CollectionCard> userCollection = new List<CollectionCard>();
            for (int i = 0; i < message.user.cards.Count; i++)
            {
                // Linear search through all templates for each owned card; a card whose id has no
                // template is skipped and left out of the collection.
                CardTemplate template = startupData.CardTemplates.Find(t => t.Id == message.user.cards[i].cardId);

                if (template == null)
                {
                    continue;
                }

                // The card is built from the template at the owned level, and its experience is
                // then set from the message.
                CollectionCard eliteCard = template.GetCollectionCard(message.user.cards[i].level);
                eliteCard.CurrentExperience = message.user.cards[i].exp;
                userCollection.Add(eliteCard);
            }

            startupData.UserCollection = userCollection;
        }

        private void ParseUserDecks(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            //UserDecks
            List<DeckTemplate> decks = new List<DeckTemplate>();
            for (int i = 0; i < message.user.decks.Count; i++)
            {
                DeckTemplate deck = new DeckTemplate();
                deck.DeckId = message.user.decks[i].deckId;
                deck.Name = message.user.decks[i].name;
                // The kingdom number is cast straight to the enum, so the server's values must
                // line up with the enum's values.
                deck.Kingdom = (Kingdom)message.user.decks[i].kingdom;

                for (int j = 0; j < message.user.decks[i].cards.Count; j++)
                {
                    // Ids without a template are dropped, so a deck can end up shorter than sent.
                    // Repeated ids are each added.
                    CardTemplate template = startupData.CardTemplates.Find(t => t.Id == message.user.decks[i].cards[j]);

                    if (template == null)
                    {
                        continue;
                    }

                    deck.CardIds.Add(message.user.decks[i].cards[j]);
                }

                // The deck is kept even if every one of its cards was dropped.
                decks.Add(deck);
            }

            startupData.UserDecks = decks;
        }

        private void ParseUserResources(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            //UserResources
            List<Resource> resources = new List<Resource>();
            // Every Resource subclass found is checked, but only those carrying
            // ResourceTypeForSerializedTypeAttribute become resources.
            List<System.Type> resourceTypes = typeof(Resource).FindAllSubclasses();

            for (int i = 0; i < resourceTypes.Count; i++)
            {
                var resourceType = resourceTypes[i];
                ResourceTypeForSerializedTypeAttribute typeIdAttribute = resourceType.GetAttribute<ResourceTypeForSerializedTypeAttribute>(false);

                if (typeIdAttribute == null)
                {
                    continue;
                }

                //Find value of this resource or set it to 0
                string resourceId = typeIdAttribute.ResourceId;
                int resourceValue;

                // A tagged resource that the message does not list still gets an entry with value
                // 0, so every tagged type appears in UserResources.
                if (!message.user.resources.TryGetValue(resourceId, out resourceValue))
                {
                    resourceValue = 0;
                }

                //Create resource of this id on client
                Resource resource = Activator.CreateInstance(resourceType, resourceValue) as Resource;
                // The non-public id field is looked up on the direct base type only, so each
                // tagged class must derive directly from the class that declares it.
                resourceType.BaseType.GetField("id",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(resource, resourceId);

                resources.Add(resource);
            }

            startupData.UserResources = resources;
        }

        private void ParseUserProfileData(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            // Name, uid and level come from the profile sub-object; trophies, ranks and offers
            // come from the user record itself.
            startupData.UserProfileData = new UserProfileData(message.user.profile.name, message.user.profile.uid,
                message.user.profile.level, message.user.trophies, message.user.rank,
                message.user.highestRank, message.user.offers);
        }

        private void ParseUserTrialProgress(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            List<TrialState> progress = new List<TrialState>();
            for (int i = 0; i < message.user.trials.progress.Length; i++)
            {
                // Each number is cast to TrialState in order, so list index i matches entry i of
                // the message.
                progress.Add((TrialState)message.user.trials.progress[i]);
            }

            startupData.UserTrialsProgress = progress;
            startupData.UserTrialsUnlocked = message.user.trials.unlocked;
        }

        private void ParseUserCampaignProgress(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            startupData.UserCampaign = message.user.campaign;
        }

        private void ParseUserQuestProgress(MessageReceiveStartupData message, ServerStartupData startupData)
        {
            startupData.UserQuests = message.user.quests;
        }
    }
}
