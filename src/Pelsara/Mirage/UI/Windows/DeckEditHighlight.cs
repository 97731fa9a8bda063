using UnityEngine;

namespace Pelsara.Mirage.UI.Windows
{
    /// <summary>
    /// Marks the area a dragged card would be dropped in
    /// </summary>
    public class DeckEditHighlight : MonoBehaviour
    {
        [SerializeField] private GameObject highlight;

        /// <summary>
        /// This toggles only the highlight child; this component's own GameObject stays as it is.
        /// </summary>
        public void Enable()
        {
            highlight.SetActive(true);
        }

        public void Disable()
        {
            highlight.SetActive(false);
        }
    }
}
