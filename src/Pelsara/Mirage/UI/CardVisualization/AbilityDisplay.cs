/*
 * Shows a card's ability description, as real text on big cards or as placeholder bars sized by
 * text length on other sizes. Displaying the card and changing its size both call LoadDescription.
 * It rebuilds only when the card's current size differs from the size last loaded, and OnReset
 * clears that record. The whole object hides when the ability or its description is missing.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Visualizers;
using Scripts.Implementation.Graphics.CardVisualization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.CardVisualization
{
    public class AbilityDisplay : DataVisualizer<IVisualizableAsCard>, IOnCardVisualsChange
    {
        [SerializeField] TextMeshProUGUI description;
        [SerializeField] GameObject smallDescription;
        [SerializeField] LayoutElement[] descriptionLines;
        [SerializeField] private int charactersPerLine = 30;
        [SerializeField] private float minWidthLine = 100;
        [SerializeField] private float maxWidthLine = 400;
        [SerializeField] private float randomWidthScale = 50;
        [SerializeField] CardVisuals cardVisuals;
        /// <summary>
        /// Holds the size last rendered. It is None after a reset, so the next display with a real
        /// size reloads.
        /// </summary>
        private CardVisuals.Size loadedSize;
        private ServiceReference<ILocalizationService> localization;

        public void OnCardVisualsChange(CardVisuals cardVisuals)
        {
            this.cardVisuals = cardVisuals;
            LoadDescription();
        }
        
        protected override void OnDisplay()
        {
            LoadDescription();
        }
        
        private void LoadDescription()
        {
            if (Item == null)
            {
                return;
            }

            // Skipping an unchanged size keeps the random bar widths from being rerolled on every
            // display.
            if (loadedSize == cardVisuals.CurrentSize)
            {
                return;
            }
            if (Item.Ability != null && !string.IsNullOrEmpty(Item.Ability.Description))
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
                // loadedSize is not updated here, so every later call checks the item again.
                return;
            }
            
            if (cardVisuals.CurrentSize == CardVisuals.Size.Big)
            {
                ShowBigDescription();
            }
            else
            {
                ShowSmallDescription();
            }

            loadedSize = cardVisuals.CurrentSize;
        }

        private void ShowBigDescription()
        {
            description.gameObject.SetActive(true);
            smallDescription.SetActive(false);

            string desc = Item.Ability.Description;
            
            description.SetText(desc);
        }

        private void ShowSmallDescription()
        {
            description.gameObject.SetActive(false);
            smallDescription.SetActive(true);

            // Each active bar stands for up to charactersPerLine characters, and bars beyond the
            // text length are hidden.
            int explainedCharacters = Item.Ability.Description.Length;
            for (int i = 0; i < descriptionLines.Length; i++)
            {
                if (explainedCharacters <= 0)
                {
                    descriptionLines[i].gameObject.SetActive(false);
                    continue;
                }

                descriptionLines[i].gameObject.SetActive(true);
                // With 30 characters per line and 75 characters, the ratios are 1, 1 and 0.5,
                // giving widths of 400, 400 and 250 before jitter. A fourth bar is hidden.
                float ratio = (float)Mathf.Min(explainedCharacters, charactersPerLine) / charactersPerLine;
                float width = Mathf.Lerp(minWidthLine, maxWidthLine, ratio);
                // Float Random.Range adds between 0 and randomWidthScale, so the widths change
                // whenever the small description is rebuilt.
                width += Random.Range(0, randomWidthScale);
                descriptionLines[i].preferredWidth = width;
                explainedCharacters -= charactersPerLine;
            }
        }

        /// <summary>
        /// Resets the size record so the next OnDisplay redraws for any real size.
        /// </summary>
        protected override void OnReset()
        {
            loadedSize = CardVisuals.Size.None;
        }
    }
}
