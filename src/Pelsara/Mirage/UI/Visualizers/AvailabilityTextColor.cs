/*
 * Colors a TextMeshPro text with one of two inspector colors, depending on whether the card
 * visuals report available graphics. When no text is assigned, it falls back to the component on
 * the same object.
 */
using Scripts.Implementation.Graphics.CardVisualization;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class AvailabilityTextColor : MonoBehaviour, IOnCardVisualsChange
    {
        [SerializeField] TextMeshProUGUI text;
        [SerializeField] Color availableColor;
        [SerializeField] Color unAvailableColor;
        public void OnCardVisualsChange(CardVisuals cardVisuals)
        {
            if (text == null)
            {
                text = GetComponent<TextMeshProUGUI>();
            }
            text.color = cardVisuals.AvailableGraphics ? availableColor : unAvailableColor;
        }
    }
}
