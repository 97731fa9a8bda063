using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
    /// <summary>
    /// The marker on the tile a card is aimed at.
    /// </summary>
    public class TargetVisuals : MonoBehaviour
    {
        /// <summary>
        /// Deactivates the whole GameObject, so its child objects and scripts stop too.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
