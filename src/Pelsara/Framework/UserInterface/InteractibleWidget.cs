using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Widget that tracks whether the window is focussed or shown to decide its interactability. This allows to not having to set the interactability in animators etc.
    /// </summary>
    public class InteractibleWidget : GUIWidget
    {
        /// <summary>
        /// Set in OnShownEvent rather than OnShowEvent, and cleared in OnHideEvent.
        /// </summary>
        private bool shown;
        
        private bool focussed;

        [SerializeField]
        private InteractibleWhen interactibleWhen = InteractibleWhen.Shown;

        /// <inheritdoc />
        protected override void OnShownEvent(IWindow window)
        {
            base.OnShownEvent(window);
            shown = true;
        }

        /// <inheritdoc />
        protected override void OnHideEvent(IWindow window)
        {
            // Cleared before the base call so the base hide handling already sees the widget as
            // not shown.
            shown = false;
            base.OnHideEvent(window);
        }

        /// <inheritdoc />
        protected override void OnFocusEvent(IWindow window)
        {
            base.OnFocusEvent(window);
            // Set after the base call on focus and cleared before it on unfocus, mirroring the
            // shown flag.
            focussed = true;
        }

        /// <inheritdoc />
        protected override void OnUnfocusEvent(IWindow window)
        {
            focussed = false;
            base.OnUnfocusEvent(window);
        }

        protected virtual bool IsInteractable()
        {
            switch (interactibleWhen)
            {
                case InteractibleWhen.Focussed:
                    return focussed;
                case InteractibleWhen.Shown:
                    return shown;
                // Any other InteractibleWhen value counts as always interactable.
                default:
                    return true;
            }
        }
    }
}
