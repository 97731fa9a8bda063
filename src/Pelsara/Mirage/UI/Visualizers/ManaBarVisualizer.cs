/*
 * Draws one mana-curve bar, with the bar height scaled by Data.size and the amount and cost
 * written as text.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Visualizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class ManaBarVisualizer : DataVisualizer<ManaBarVisualizer.Data> {
        [SerializeField]
        private Image barImage;
        [SerializeField]
        private Text amountText;
        [SerializeField]
        private Text costText;

        private float? baseHeight;

        protected override void OnDisplay()
        {
            // The height from the first display is kept as the base, so sizes scale from the
            // original and do not compound: base 100 with size 0.4 gives 40, and a later size 0.8
            // gives 80.
            if (!baseHeight.HasValue)
                baseHeight = barImage.rectTransform.sizeDelta.y;
            barImage.rectTransform.sizeDelta = new Vector2(barImage.rectTransform.sizeDelta.x, baseHeight.Value * Item.size);
            amountText.text = Item.amount.ToString();
            costText.text = Item.cost.ToString();
        }

        /// <summary>
        /// Plain holder for one bar's cost, amount and relative height.
        /// </summary>
        public class Data {
            public int cost, amount;
            public float size;

            public Data (int cost, int amount, float size) {
                this.cost = cost;
                this.amount = amount;
                this.size = size;
            }
        }
    }
}
