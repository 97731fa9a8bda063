/*
 * Shows its object only when the displayed card is a building card, and hides it for any other
 * card or a null item.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
    public class ActiveOnPower : DataVisualizer<IVisualizableAsCard>
    {
        protected override void OnDisplay()
        {
            IVisualizableAsBuildingCard buildingCard = Item as IVisualizableAsBuildingCard;
            gameObject.SetActive(buildingCard != null);
        }
    }
}
