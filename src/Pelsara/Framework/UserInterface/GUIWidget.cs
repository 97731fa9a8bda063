using Pelsara.Framework.Core.Validation;
using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Base component for widgets that interacts with the window events
    /// </summary>
    public abstract class GUIWidget : MonoBehaviour, IWindowEventListener
    {
        [SerializeField]
        protected ValidationMessages validationMessages;

        protected IWindow window;

        /// <inheritdoc />
        public void RegisterEvents(IWindow window)
        {
            // Switching to another window removes the handlers from the previous window first.
            if (this.window != window)
            {
                UnregisterEvents();
            }

            this.window = window;
            window.OnShowEvent += OnShowEvent;
            window.OnShownEvent += OnShownEvent;
            window.OnHideEvent += OnHideEvent;
            window.OnHiddenEvent += OnHiddenEvent;
            window.OnFocusEvent += OnFocusEvent;
            window.OnUnfocusEvent += OnUnfocusEvent;
        }
        
        /// <summary>
        /// Does nothing when no window was registered; the window reference is kept after the
        /// handlers are removed.
        /// </summary>
        public void UnregisterEvents()
        {
            if (window != null)
            {
                window.OnShowEvent -= OnShowEvent;
                window.OnShownEvent -= OnShownEvent;
                window.OnHideEvent -= OnHideEvent;
                window.OnHiddenEvent -= OnHiddenEvent;
                window.OnFocusEvent -= OnFocusEvent;
                window.OnUnfocusEvent -= OnUnfocusEvent;
            }
        }

        /// <summary>
        /// Event called when the window begins the show transition
        /// </summary>
        protected virtual void OnShowEvent(IWindow window)
        {
        }

        /// <summary>
        /// Event called when the window has finished the show transition
        /// </summary>
        protected virtual void OnShownEvent(IWindow window)
        {
        }

        /// <summary>
        /// Event called when the window begins the hide transition
        /// </summary>
        protected virtual void OnHideEvent(IWindow window)
        {
        }

        /// <summary>
        /// Event called when the window has finished the hide transition
        /// </summary>
        protected virtual void OnHiddenEvent(IWindow window)
        {
        }

        /// <summary>
        /// Called when the window loses focus; empty by default.
        /// </summary>
        protected virtual void OnUnfocusEvent(IWindow window)
        {
        }

        /// <summary>
        /// Called when the window gains focus; empty by default.
        /// </summary>
        protected virtual void OnFocusEvent(IWindow window)
        {
        }

        /// <summary>
        /// Called when unity destroys the gameobject, unregisters the window events
        /// </summary>
        protected virtual void OnDestroy()
        {
            UnregisterEvents();
        }
    }
}
