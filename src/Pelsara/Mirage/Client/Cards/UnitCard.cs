/*
 * Unit card held by a player. It adds unit types, movement and strength from the unit template at
 * the card's level, and reports its type as Unit.
 */
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;
using System.Collections.Generic;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Cards
{
    public sealed class UnitCard : Card, IVisualizableAsBuildingCard
    {
        private UnitCardTemplate cardTemplate;
	    
	    public UnitCard(string id, UnitCardTemplate cardTemplate, Player owner, int level) : base(id, cardTemplate, owner, level)
		{
            this.cardTemplate = cardTemplate;
		}

		public override CardType CardType
		{
			get
			{
				return CardType.Unit;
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
                // Strength comes from the template, so a card in hand always shows the level's
                // base value rather than any board state.
                return cardTemplate.GetStrength(level);
            }
        }
	}
}
