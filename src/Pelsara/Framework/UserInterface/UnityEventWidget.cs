using UnityEngine;
using UnityEngine.Events;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Provides an option to use Unity events on Show and Hide for simple tasks
    /// </summary>
    public class UnityEventWidget : GUIWidget
    {
        [SerializeField]
        private UnityEvent onShow;
        
        [SerializeField]
        private UnityEvent onHide;

        /// <inheritdoc />
        protected override void OnShowEvent(IWindow window)
        {
            base.OnShowEvent(window);
            // Invoked after the base handler; an event with no listeners does nothing.
            onShow.Invoke();
        }

        /// <inheritdoc />
        protected override void OnHideEvent(IWindow window)
        {
            base.OnHideEvent(window);
            onHide.Invoke();
        }
    }
}
