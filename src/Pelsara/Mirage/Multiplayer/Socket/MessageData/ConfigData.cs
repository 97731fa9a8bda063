/*
 * Plain data holders for configuration and user state: campaign stages, card templates with five
 * per-level entries, chests, ranks, rewards, shop products, trials ladders and modifiers, quests
 * and user offers. ConfigData gathers most of the configuration sections into one object. Apart
 * from RewardConfigData's constructor and QuestUserData.CreateFromArray, the types carry only
 * public fields. MessageDataUtility turns several of them into client objects, such as
 * CardTemplateData into card templates and UserProductData into shop offers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Units;

namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class CampaignConfigData
    {
        public CampaignGroupData[] groups;
        public CampaignStageData[] stages;
    }

    public class CampaignGroupData
    {
        public string id;
    }

    public class CampaignStageData
    {
        public string id;
        public string name;
        public string group;
        public int board;
        public bool overrideDeck;
        public RewardConfigData rewardsFirstTime;
        public RewardConfigData rewardsRepeat;
    }

    public class CardConfigData
    {
        /// <summary>
        /// The four lists start empty rather than null, so code that iterates them needs no null
        /// check unless a list is later replaced with null.
        /// </summary>
        public List<CardTemplateData> units = new List<CardTemplateData>();
        public List<CardTemplateData> heroes = new List<CardTemplateData>();
        public List<CardTemplateData> spells = new List<CardTemplateData>();
        public List<CardTemplateData> buildings = new List<CardTemplateData>();
    }

    public class CardLevelData
    {
        public int manaCostModifier;
        public int strength;
        public string ability;
    }

    public class CardTemplateData
    {
        public string cardId;
        public bool collectible;
        public string name;
        /// <summary>
        /// Read as an int and cast to CardType by ParseCardTemplateData, which picks the level and
        /// template classes from it.
        /// </summary>
        public int cardType;
        public int kingdom;
        /// <summary>
        /// Must be one of the lowercase keys of MessageDataUtility.rarityMap (common, rare, epic,
        /// legendary); any other text, including different casing, makes the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        public string cardRarity;
        public int manaCost;
        /// <summary>
        /// ParseCardTemplateData uses the first entry for a "token-" visuals lookup when the card
        /// id itself has none, and converts all entries to UnitType values.
        /// </summary>
        public List<string> subTypes;
        public int movement;
        public string ability;

        /// <summary>
        /// ParseCardTemplateData reads these five fields by reflection under the names level1 to
        /// level5, so they must keep these exact names, and each must be non-null because its
        /// ability text is read for every level.
        /// </summary>
        public CardLevelData level1;
        public CardLevelData level2;
        public CardLevelData level3;
        public CardLevelData level4;
        public CardLevelData level5;
    }

    public class ChestConfigData
    {
        public int cardsAmount;
        public int common;
        public int rare;
        public int epic;
        public int legendary;
    }

    public class CollectionData
    {
        public string cardId;
        public int level;
        public int exp;
    }

    [Serializable]
    public class ConfigData
    {
        public CardConfigData cards;
        public List<RankConfigData> ranks;
        public List<ChestConfigData> chests;
        public Dictionary<string, string> general;
        public ShopConfigData shop;
        public TrialsConfigData trials;
        public CampaignConfigData campaign;
        public Dictionary<string, QuestConfigData> quests;
    }

    public class DeckData
    {
        public string deckId;
        public string name;
        public int kingdom;
        public List<string> cards;
    }

    public class LocalizationData
    {
        public string url;
        public string hash;
    }

    public class LevelInfo
    {
        public int level;
        public int experience;
        public int baseHP;
    }

    public class ProfileData
    {
        public int[] level;
        public string uid;
        public string name;
    }

    public class QuestConfigData
    {
        public string id;
        public RewardConfigData rewards;
        public QuestType type;
        public string objective;
        public int amount;
    }

    public class QuestUserData
    {
        public int type;
        public string questId;
        public bool rewardsGranted;
        public int progress;
        public bool canCancel;

        /// <summary>
        /// Builds from a positional array: index 0 is type, 1 questId, 2 rewardsGranted, 3 progress
        /// and 4 canCancel. For example {"2","q1","false","3","true"} gives type 2, progress 3 and
        /// canCancel true. Fewer than five elements throws IndexOutOfRangeException, and text that
        /// int.Parse or bool.Parse cannot read throws FormatException.
        /// </summary>
        public static QuestUserData CreateFromArray(string[] array)
        {
            return new QuestUserData
            {
                type = int.Parse(array[0]),
                questId = array[1],
                rewardsGranted = bool.Parse(array[2]),
                progress = int.Parse(array[3]),
                canCancel = bool.Parse(array[4])
            };
        }
    }

    public class RankConfigData
    {
        public int rank;
        public int minTrophy;
        public RewardConfigData rewards;
    }

    public class RewardConfigData
    {
        public Dictionary<string, ChestConfigData> chests;
        public Dictionary<string, int> resources;
        public string[] cards;

        /// <summary>
        /// Starts with empty chests, resources and cards, so a reward with nothing in a category
        /// can be enumerated without null checks.
        /// </summary>
        public RewardConfigData()
        {
            chests = new Dictionary<string, ChestConfigData>();
            resources = new Dictionary<string, int>();
            cards = new string[0];
        }
    }

    public class ProductConfigData
    {
        public TransactionType type;
        public ProductType consumption;
        public ShopCategory category;
        public int order;
        public RewardConfigData rewards;

        public string itunes;
        public string google;
        public string amazon;

        public int cost;
        public string resource;
        public AvailabilityType at;

        public ulong ttl;               
    }

    /// <summary>
    /// The class is itself the dictionary of product settings, keyed by string.
    /// </summary>
    public class ShopConfigData : Dictionary<string, ProductConfigData> 
    {
    }

    public class StoreConfigData
    {
        public string itunes;
        public string google;
        public string rewards;
    }

    public class TimerConfigData
    {
        public ulong current;
        public ulong rankReset;
        public ulong questReset;
    }

    public class TrialsLadderConfigData
    {
        public Dictionary<string, int> chests;
        public Dictionary<string, int> resources;
    }
    
    /// <summary>
    /// Empty common base for CardModifierData and ConfigModifierData.
    /// </summary>
    public class ModifierData
    {
        
    }
    
    public class CardModifierData : ModifierData
    {
        public ModifierEffect   modifierEffect;
        public ModifierFilter   modifierFilter;
        public Kingdom          modifierTypeKingdom;
        public UnitType           modifierTypeUnitType;
        public int              modifierValue;
        public int              setterValue;
    }
    
    public class ConfigModifierData : ModifierData
    {

    }
    
    public class TrialsModifierData
    {
        public Dictionary<string, ConfigModifierData> config;
        public Dictionary<string, CardModifierData> cards;
    }
    
    public class TrialsConfigData
    {
        public Dictionary<string, TrialsLadderConfigData> ladder;
        public TrialsModifierData modifiers;
    }

    public class TrialsUserData
    {
        public bool unlocked;
        public int[] progress;
    }

    public class CardOfferData
    {
        public int cost;
        public string resource;
        public string cardId;
    }

    public class UserProductData
    {
        public string[] consumed;
        /// <summary>
        /// ParseShopProducts keeps each offer at its index and leaves null entries as null slots.
        /// </summary>
        public CardOfferData[] offers;
        /// <summary>
        /// ParseShopProducts builds each entry into a ShopProduct or StoreProduct from its key,
        /// choosing by the entry's type field.
        /// </summary>
        public Dictionary<string,ProductConfigData> limited;
    }
}
