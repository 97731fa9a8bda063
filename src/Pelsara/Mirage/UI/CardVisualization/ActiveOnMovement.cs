/*
 * Shows its object only when the displayed card is a unit card, and hides it for any other card or
 * a null item.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
    public class ActiveOnMovement : DataVisualizer<IVisualizableAsCard>
    {
        protected override void OnDisplay()
        {
            IVisualizableAsUnitCard unitCard = Item as IVisualizableAsUnitCard;
            gameObject.SetActive(unitCard != null);
        }
    }
}
