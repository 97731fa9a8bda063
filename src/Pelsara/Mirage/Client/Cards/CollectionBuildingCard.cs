/*
 * Building card shown from a player's collection, with no id or owner; its strength is read from
 * the template at the level held by the base class.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Cards
{
    public class CollectionBuildingCard : CollectionCard, IVisualizableAsBuildingCard
    {
		
		private BuildingCardTemplate cardTemplate;

		public CollectionBuildingCard(BuildingCardTemplate cardTemplate, int level) : base(cardTemplate, level)
		{
			this.cardTemplate = cardTemplate;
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
