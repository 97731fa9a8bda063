using System;
using Pelsara.Framework.Attributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Base gui widget for a Game object that has an animation component which can be toggled with show/hide
    /// This way other components can animate the widget if required to do so via Show or Hide being called
    /// </summary>
    public abstract class AnimatedWidget : GUIWidget
    {
        /// <summary>
        /// Keeps values saved under the old field name; dropping this attribute would reset
        /// existing scenes and prefabs to false.
        /// </summary>
        [SerializeField, FormerlySerializedAs("activateWithoutSequenceController")]
        [Tooltip("Show this widget without being called by an animation controller")]
        private bool activateWithoutAnimationController;

        /// <summary>
        /// Should this widget activate without a WidgetAnimationController, defaults to false. 
        /// </summary>
        public bool ActivateWithoutAnimationController => activateWithoutAnimationController;

        /// <summary>
        /// Should the animation controller wait for this widget to finish animating
        /// </summary>
        public bool WaitForCompletion => waitForCompletion;

        /// <summary>
        /// Defaults to true, so a controller waits for this widget unless it is switched off.
        /// </summary>
        [SerializeField, Hide("activateWithoutAnimationController", true), Tooltip("Should the caller wait for this animation to complete")] 
        private bool waitForCompletion = true;
        
        /// <summary>
        /// Animate the show of the widget becoming visible
        /// </summary>
        /// <param name="onCompleteCallback">method to callback after we are done</param>
        public abstract void Show(Action onCompleteCallback);

        /// <summary>
        /// Animate the hide of the widget becoming hidden
        /// </summary>
        /// <param name="instant">should the animation immediately finish, useful on initialization</param>
        /// <param name="onCompleteCallback">method to callback after we are done</param>
        public abstract void Hide(bool instant, Action onCompleteCallback);

        /// <summary>
        /// Animate the show of the widget becoming visible
        /// </summary>
        public void Show()
        {
            // The parameterless overloads pass a no-op callback, so implementations can always
            // invoke the callback without a null check.
            Show(DummyCallback);
        }

        /// <summary>
        /// Animate the hide of the widget becoming hidden
        /// </summary>
        /// <param name="instant">should the animation immediately finish, useful on initialization</param>
        public void Hide(bool instant = false)
        {
            // Instant defaults to false, so a plain Hide() plays the animation.
            Hide(instant, DummyCallback);
        }
        
        protected override void OnShowEvent(IWindow window)
        {
            // The base handler runs first, then the widget animates itself.
            base.OnShowEvent(window);
            
            // Widgets without this flag ignore window events here and are expected to be driven by
            // an animation controller.
            if (activateWithoutAnimationController)
            {
                Show(DummyCallback);
            }
        }

        protected override void OnHideEvent(IWindow window)
        {
            base.OnHideEvent(window);
            
            if (activateWithoutAnimationController)
            {
                // Hides from a window event always animate, never instant.
                Hide(false, DummyCallback);
            }
        }

        /// <summary>
        /// No-op target for callers that do not need completion.
        /// </summary>
        private static void DummyCallback()
        {
        }
    }
}
