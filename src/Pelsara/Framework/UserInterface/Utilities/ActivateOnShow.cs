using UnityEngine;

namespace Pelsara.Framework.UserInterface.Utilities
{
    /// <summary>
    /// Activates the game object when the window is shown
    /// </summary>
    public class ActivateOnShow : MonoBehaviour, IOnWindowShow
    {
        public void OnWindowShow()
        {
            // Only activates; nothing here deactivates it again when the window hides.
            gameObject.SetActive(true);
        }
    }
}
