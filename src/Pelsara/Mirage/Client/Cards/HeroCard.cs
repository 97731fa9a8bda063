/*
 * Hero card held by a player. It adds unit types, movement and strength read from the hero
 * template at the card's level, and reports its type as Hero so callers can tell it apart.
 */
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;
using System.Collections.Generic;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Cards
{
    public sealed class HeroCard : Card, IVisualizableAsBuildingCard
    {
        private HeroCardTemplate cardTemplate;

        public HeroCard(string id, HeroCardTemplate cardTemplate, Player owner, int level) : base(id, cardTemplate, owner, level)
        {
            this.cardTemplate = cardTemplate;
        }

        public override CardType CardType
        {
            get
            {
                return CardType.Hero;
            }
        }

        public List<UnitType> UnitTypes
        {
            get
            {
                return cardTemplate.UnitTypes;
            }
        }

        public int Movement
        {
            get
            {
                return cardTemplate.GetMovement(level);
            }
        }

        public int Strength
        {
            get
            {
                // Template strength for the level; compare Hero on the board, which reports live
                // strength.
                return cardTemplate.GetStrength(level);
            }
        }
    }
}
