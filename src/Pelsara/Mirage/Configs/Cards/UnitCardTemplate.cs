/*
 * Unit card definition parallel to the hero template. UnitLevel entries hold per-level strength
 * with a zero mana modifier, the template adds unit types and a fixed movement, and
 * GetCollectionCard produces CollectionUnitCard instances. Unlike the hero constructor, it
 * forwards an optional localization key, which CardTemplate replaces with the id when null or
 * empty.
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
    public class UnitLevel : CardLevel
    {
        int strength;

        public UnitLevel(Ability ability, int strength) : base(ability, 0)
        {
            this.strength = strength;
        }

        public int Strength { get { return strength; } }
    }

    public class UnitCardTemplate : CardTemplate, IVisualizableAsBuildingCard, IVisualizableAsUnitCard
    {
        int movement;
        List<UnitType> unitTypes;

        public UnitCardTemplate(string id, bool collectible, string name, Rarity rarity, Kingdom kingdom, List<UnitType> unitTypes, int manaCost, int movement, List<CardLevel> levelConfig, CardVisualsDataItem cardVisualsDataItem, string localizationKey = null) : base(id, collectible, name, rarity, kingdom, manaCost, levelConfig, cardVisualsDataItem, localizationKey)
        {
            this.movement = movement;
            this.unitTypes = unitTypes;
        }

        public override CardType CardType
        {
            get { return CardType.Unit;}
        }

        public int Movement { get { return GetMovement(Level); } }
        public int Strength { get { return GetStrength(Level); } }
        public List<UnitType> UnitTypes { get { return unitTypes; } }


        public int GetStrength(int level)
        {
            var index = level - 1;
            // A level outside 1..levelConfig.Count yields -1 rather than an index error.
            if(index < 0 || index >= levelConfig.Count)
            {
                return -1;
            }
            // Entries must be UnitLevel; any other CardLevel makes the as-cast null and the read
            // throw.
            return (levelConfig[index] as UnitLevel).Strength;
        }

        public override CollectionCard GetCollectionCard(int level)
        {
            return new CollectionUnitCard(this, level);
        }

        public int GetMovement(int level)
        {
            // Ignores level and returns the constructor value.
            return movement;
        }
    }
}
