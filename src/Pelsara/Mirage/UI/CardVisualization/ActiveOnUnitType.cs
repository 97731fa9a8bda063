/*
 * Shows its object only when the displayed card's CardType equals the inspector-chosen type. With
 * no item it leaves the current active state unchanged.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
    public class ActiveOnUnitType : DataVisualizer<IVisualizableAsCard>
    {
        [SerializeField] private CardType activeOnCardType;

        protected override void OnDisplay()
        {
            if (Item == null)
            {
                return;
            }
            gameObject.SetActive(activeOnCardType == Item.CardType);
        }
    }
}
