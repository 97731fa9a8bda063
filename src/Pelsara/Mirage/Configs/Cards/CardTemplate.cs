/*
 * Base card definition shared by the hero, spell and unit templates. It holds fixed identity,
 * rarity, kingdom and base mana cost, plus a per-level list of CardLevel entries indexed by level
 * minus one. The current Level chooses which entry the Ability and ManaCost properties read.
 * Subclasses supply the card type and the matching collection card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Configs.Cards
{
    public abstract class CardTemplate: ILocalizationKey, ICardName, IVisualizableAsCard
    {
        string id;
        string localizationKey;
        bool collectible;
        string cardName;
        string text = string.Empty;
        int level = 1;
        int manaCost;
        Rarity rarity;
        Kingdom kingdom;
        protected List<CardLevel> levelConfig;

        CardVisualsDataItem visuals;
        public abstract CardType CardType { get; }
        /// <summary>
        /// Display color per rarity as a hex string, shared by all templates and publicly writable.
        /// </summary>
        public static Dictionary<Rarity, string> RarityColors = new Dictionary<Rarity, string>
        {
            {Rarity.Common, "#e2e2e2"},
            {Rarity.Rare, "#47b0ff"},
            {Rarity.Epic, "#c962ff"},
            {Rarity.Legendary, "#ff722b"},
        };

        public CardTemplate(string id, bool collectible, string cardName, Rarity rarity, Kingdom kingdom, int manaCost, List<CardLevel> levelConfig, CardVisualsDataItem visuals, string localizationKey = null)
        {
            this.id = id;
            // A null or empty key falls back to the card id.
            this.localizationKey = (String.IsNullOrEmpty(localizationKey)) ? id : localizationKey;
            this.collectible = collectible;
            this.cardName = cardName;
            this.rarity = rarity;
            this.kingdom = kingdom;
            this.manaCost = manaCost;
            this.levelConfig = levelConfig;

            this.visuals = visuals;
        }

        public string Id { get { return id; } }
        public string CardId { get { return id; } }
        public string LocalizationKey { get { return localizationKey; } }
        public bool Collectible { get { return collectible; } }
        public string CardName { get { return cardName; } }
        public int ManaCost { get { return GetManaCost(Level);}}
        public Rarity Rarity {get { return rarity; }}
        public Kingdom Kingdom {get { return kingdom; }}
        public string Text { get { return text; } }
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                // Clamped to at least 1 so the level-minus-one index never goes negative. There is
                // no upper clamp, so a level above levelConfig.Count makes Ability and ManaCost
                // throw.
                level = Math.Max(value, 1);
            }
        }
        public Ability Ability { get { return GetAbility(Level); } }

        public CardVisualsDataItem Visuals {get { return visuals; }}

        public Ability GetAbility(int level)
        {
            var index = level - 1;
            return levelConfig[index].Ability;
        }
        public virtual int GetManaCost(int level)
        {
            // Example: a base manaCost of 5 and a level-2 entry with ManaCostModifier 1 give 5 - 1
            // = 4 at level 2.
            var index = level - 1;
            return this.manaCost - levelConfig[index].ManaCostModifier;
        }

        public abstract CollectionCard GetCollectionCard(int level);
    }
}
