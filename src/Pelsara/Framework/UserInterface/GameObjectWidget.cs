using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Basic widget that activates and deactivates the game object based on the window state. 
    /// </summary>
    public class GameObjectWidget : GUIWidget
    {
        /// <summary>
        /// When set, the object is active while the window is hidden and inactive while it is
        /// shown.
        /// </summary>
        [SerializeField]
        private bool invert;

        /// <inheritdoc />
        protected override void OnShowEvent(IWindow window)
        {
            base.OnShowEvent(window);
            // The base handler runs before the object is toggled.
            gameObject.SetActive(!invert);
        }

        /// <inheritdoc />
        protected override void OnHideEvent(IWindow window)
        {
            base.OnHideEvent(window);
            gameObject.SetActive(invert);
        }
    }
}
