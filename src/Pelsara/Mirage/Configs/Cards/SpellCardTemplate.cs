/*
 * Spell card definition whose SpellLevel entries pass their mana modifier on to CardLevel. Unlike
 * hero and unit levels, they can change the spell's cost per level. Collection copies use the
 * plain CollectionCard type.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Configs.Cards
{
    public class SpellLevel : CardLevel
    {
        /// <summary>
        /// A negative modifier raises the cost, since CardTemplate subtracts the modifier from the
        /// base.
        /// </summary>
        public SpellLevel(Ability ability, int manaCostModifier) : base(ability, manaCostModifier)
        {
        }
    }

    public class SpellCardTemplate : CardTemplate
    {
        int baseManaCost;

        public SpellCardTemplate(string id, bool collectible, string name, Rarity rarity, Kingdom kingdom, int manaCost, List<CardLevel> levelConfig, CardVisualsDataItem cardVisualsDataItem) : base(id, collectible, name, rarity, kingdom, manaCost, levelConfig, cardVisualsDataItem)
        {
            this.baseManaCost = manaCost;
        }

        public override CardType CardType
        {
            get { return CardType.Spell;}
        }

        public override CollectionCard GetCollectionCard(int level)
        {
            return new CollectionCard(this, level);
        }
    }
}
