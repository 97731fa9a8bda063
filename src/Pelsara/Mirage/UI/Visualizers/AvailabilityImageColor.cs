/*
 * Colors an image with one of two inspector colors, depending on whether the card visuals report
 * available graphics. When no image is assigned, it falls back to the Image on the same object.
 */
using Scripts.Implementation.Graphics.CardVisualization;
using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class AvailabilityImageColor : MonoBehaviour, IOnCardVisualsChange
    {
        [SerializeField] UnityEngine.UI.Image image;
        [SerializeField] UnityEngine.Color availableColor;
        [SerializeField] UnityEngine.Color unAvailableColor;

        public void OnCardVisualsChange(CardVisuals cardVisuals)
        {
            if (image == null)
            {
                image = GetComponent<UnityEngine.UI.Image>();   
            }
            image.color = cardVisuals.AvailableGraphics ? availableColor : unAvailableColor;
        }
    }
}
