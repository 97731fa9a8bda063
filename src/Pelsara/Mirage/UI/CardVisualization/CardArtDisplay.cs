/*
 * Loads the card's big or small background sprite, chosen by the inspector size, into an image
 * when the card is displayed, and unloads it on reset. The loaded flag pairs each Get with one
 * Unload on this component, so repeated displays or resets do nothing extra.
 */
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.CardVisualization
{
    public class CardArtDisplay : DataVisualizer<IVisualizableAsCard>
    {
        [SerializeField] Image cardArtImage;
        [SerializeField] private CardVisuals.Size size;
        
        /// <summary>
        /// This is true between a Get and its matching Unload, and it guards against double loading
        /// or double releasing.
        /// </summary>
        private bool loaded;

        protected override void OnDisplay()
        {
            LoadArt();
        }

        protected override void OnReset()
        {
            UnloadArt();
        }
        
        private void LoadArt()
        {
            if (loaded)
            {
                return;
            }

            if (Item == null)
            {
                return;
            }

            loaded = true;
            if (size == CardVisuals.Size.Big)
            {
                cardArtImage.sprite = Item.Visuals.CardBackgroundBig.Get(this);
            }
            else
            {
                cardArtImage.sprite = Item.Visuals.CardBackgroundSmall.Get(this);
            }
        }

        private void UnloadArt()
        {
            if (!loaded)
            {
                return;
            }

            // Without an item the flag stays set, so no unload happens and the next load is
            // skipped.
            if (Item == null)
            {
                return;
            }

            loaded = false;
            // The sprite is cleared before unloading so the image stops showing art that is being
            // released.
            cardArtImage.sprite = null;
            if (size == CardVisuals.Size.Big)
            {
                Item.Visuals.CardBackgroundBig.Unload(this);
            }
            else
            {
                Item.Visuals.CardBackgroundSmall.Unload(this);
            }
        }
    }
}
