/*
 * Building card held by a player; its strength is read from the building template at the card's
 * level.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Cards
{
    public sealed class BuildingCard : Card, IVisualizableAsBuildingCard
    {
        private BuildingCardTemplate cardTemplate;

        public BuildingCard(string id, BuildingCardTemplate cardTemplate, Player owner, int level) : base(id, cardTemplate, owner, level)
        {
            this.cardTemplate = cardTemplate;
        }

        public override CardType CardType
        {
            get
            {
                return CardType.Building;
            }
        }

        public int Strength
        {
            get
            {
                // Computed from the template on each read, unlike a board object's live strength.
                return cardTemplate.GetStrength(level);
            }
        }
    }
}
