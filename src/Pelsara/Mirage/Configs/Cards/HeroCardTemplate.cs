/*
 * Hero card definition. HeroLevel entries carry per-level strength and always pass a zero mana
 * modifier to CardLevel, so a hero's mana cost stays at its base value at every level. The
 * template adds unit types and movement and produces CollectionHeroCard instances.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Configs.Cards
{
    public class HeroLevel : CardLevel
    {
        int strength;

        public HeroLevel(Ability ability, int strength) : base(ability, 0)
        {
            this.strength = strength;
        }

        public int Strength { get { return strength; } }
    }

    public class HeroCardTemplate : CardTemplate, IVisualizableAsBuildingCard, IVisualizableAsUnitCard
    {
        int movement;
        List<UnitType> unitTypes;
        public HeroCardTemplate(string id, bool collectible, string name, Rarity rarity, Kingdom kingdom, List<UnitType> unitTypes, int manaCost, int movement, List<CardLevel> levelConfig, CardVisualsDataItem cardVisualsDataItem) : base(id, collectible, name, rarity, kingdom, manaCost, levelConfig, cardVisualsDataItem)
        {
            this.movement = movement;
            this.unitTypes = unitTypes;
        }

        public override CardType CardType
        {
            get { return CardType.Hero;}
        }

        /// <summary>
        /// Both properties read the current Level, which CardTemplate keeps at 1 or above.
        /// </summary>
        public int Movement { get { return GetMovement(Level); } }
        public int Strength { get { return GetStrength(Level); } }
        public List<UnitType> UnitTypes { get { return unitTypes; } }

        public int GetStrength(int level)
        {
            var index = level - 1;
            // Levels outside 1..levelConfig.Count return -1 instead of throwing.
            if(index < 0 || index >= levelConfig.Count)
            {
                return -1;
            }
            // Every entry is expected to be a HeroLevel; any other CardLevel makes the as-cast
            // yield null and the Strength read throw.
            return (levelConfig[index] as HeroLevel).Strength;
        }

        public int GetMovement(int level)
        {
            // Movement is the constructor value for any level.
            return movement;
        }

        public override CollectionCard GetCollectionCard(int level)
        {
            return new CollectionHeroCard(this, level);
        }
    }
}
