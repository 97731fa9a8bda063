/*
 * Hero card shown from a player's collection, with no id or owner. Movement and strength are
 * computed from the hero template at the base class's level, and unit types are read from the
 * template.
 */
using Pelsara.Mirage.Configs.Cards;
using System.Collections.Generic;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Cards
{
    public class CollectionHeroCard : CollectionCard, IVisualizableAsBuildingCard
    {
			
		private HeroCardTemplate cardTemplate;

		public CollectionHeroCard(HeroCardTemplate cardTemplate, int level) : base(cardTemplate, level)
		{
			this.cardTemplate = cardTemplate;
		}

		public int Movement
		{
			get
			{
				return cardTemplate.GetMovement(level);
			}
		}
		
		public List<UnitType> UnitTypes
		{
			get
			{
				return cardTemplate.UnitTypes;
			}
		}

		public int Strength
		{
			get
			{
				return cardTemplate.GetStrength(level);
			}
		}
	}
}
