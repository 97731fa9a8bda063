using UnityEngine;

namespace Pelsara.Framework.UserInterface.Utilities
{
    /// <summary>
    /// Makes the game object invisible when the window is shown. This way we don't have to make multiple prefabs for the same window just because we need some minor change on specific platform.
    /// </summary>
    public class DeactivateOnShow : MonoBehaviour, IOnWindowShow
    {
        public void OnWindowShow()
        {
            // Turns this object off on every show; nothing here turns it back on.
            gameObject.SetActive(false);
        }
    }
}
