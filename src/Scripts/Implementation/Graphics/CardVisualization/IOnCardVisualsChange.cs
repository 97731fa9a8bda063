/*
 * Interface whose single method hands an implementer a CardVisuals value.
 */
using Pelsara.Mirage.UI.Visualizers;

namespace Scripts.Implementation.Graphics.CardVisualization
{
    public interface IOnCardVisualsChange
    {
        void OnCardVisualsChange(CardVisuals cardVisuals);
    }
}
