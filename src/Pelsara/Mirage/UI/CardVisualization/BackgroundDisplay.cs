/*
 * Tints a card background's material with dark, highlight and glow colors. The colors come from
 * the card's kingdom and type, or from a fixed palette when graphics are unavailable. Displaying
 * an item and receiving a card-visuals change both recolor the material. OnCreate first gives the
 * image its own material copy, so nothing is recolored before creation or without an item.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.DeckVisualization;
using Pelsara.Mirage.UI.Visualizers;
using Scripts.Implementation.Graphics.CardVisualization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.CardVisualization
{
    public class BackgroundDisplay : DataVisualizer<IVisualizableAsCard>, IOnCardVisualsChange
    {
        [SerializeField] Image image;
        [SerializeField] DeckVisualsDataItem.CardColors unavailableColor;
        private DeckVisualsDataItem.CardColors cardColor;
        private CardVisuals cardVisuals;
        private Material material;
        
        protected override void OnCreate()
        {
            if (image == null)
            {
                return;
            }
            // The copy lets color changes on this card leave other images that share the original
            // material untouched.
            material = Instantiate(image.material);
            image.material = material;
        }
        
        public void OnCardVisualsChange(CardVisuals cardVisuals)
        {
            this.cardVisuals = cardVisuals;
            SetColor();
        }
        
        protected override void OnDisplay()
        {
            SetColor();
        }

        private void SetColor()
        {
            if (material == null || Item == null)
            {
                return;
            }

            // cardVisuals is set only by OnCardVisualsChange, so it must be received before a
            // display reaches this line.
            cardColor = cardVisuals.AvailableGraphics ? Item.Kingdom.GetVisuals().GetCardColors(Item.CardType) : unavailableColor;
            material.SetColor("_DarkColor", cardColor.darkColor);
            material.SetColor("_HighlightColor1", cardColor.lightColor);
            material.SetColor("_HighlightColor2", cardColor.glowColor);
        }
    }
}
