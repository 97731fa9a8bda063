/*
 * Shows a spinner window while a promise is pending and closes it when the promise settles. Both
 * static Show overloads do the same steps for plain and typed promises. They return early when
 * nothing has focus or the network status window has focus; otherwise they set the delay and
 * background, open the window, and attach the close. On show, the spinner and its backdrop scale
 * in after that delay, and Update keeps the icon turning.
 */
namespace Pelsara.Mirage.UI.Windows
{
    using DG.Tweening;

    using Framework.UserInterface;

    using Promises;


    using UnityEngine;

    using Framework.Core.ServiceLocator;

    public class StatusWindow : Window, IOnWindowShow
    {
        #region Static Methods
        /// <summary>
        /// timeout is a delay in seconds before the scale-in animation and does not close the
        /// window. With the default 0, the backdrop starts at 0 s and the icon at 0.1 s.
        /// </summary>
        public static void Show(IPromise promise, bool showBackground = true, float timeout = 0)
        {
            IWindowService windowHandler = ServiceLocator.Instance.GetService<IWindowService>(true);

            // When this returns early, no handler is attached to the promise either.
            if (windowHandler == null || windowHandler.FocussedWindow == null || windowHandler.FocussedWindow.ID == WindowID.NetworkStatusWindow)
            {
                return;
            }

            StatusWindow window = windowHandler.GetWindow<StatusWindow>();

            if(window == null)
            {
                return;
            }

            window.timeout = timeout;
            window.background.gameObject.SetActive(showBackground);
            window.Open();

            promise.Catch(_ => window.Close()).Then(window.Close);
        }

        public static void Show<T>(IPromise<T> promise, bool showBackground = true, float timeout = 0)
        {
            IWindowService windowHandler = ServiceLocator.Instance.GetService<IWindowService>(true);

            if (windowHandler == null || windowHandler.FocussedWindow == null || windowHandler.FocussedWindow.ID == WindowID.NetworkStatusWindow)
            {
                return;
            }

            StatusWindow window = windowHandler.GetWindow<StatusWindow>();

            if (window == null)
            {
                return;
            }

            window.timeout = timeout;
            window.background.gameObject.SetActive(showBackground);
            window.Open();

            // Same wiring as the untyped overload; the resolved value is ignored.
            promise.Catch(_ => window.Close()).Then(arg => window.Close());
        }
        
        #endregion

        #region Fields

        [SerializeField]
        private Transform refreshIcon;

        [SerializeField]
        private Transform refreshBackground;

		[SerializeField]
		private GameObject background;

        #endregion

        #region Unity Methods
        void Update()
        {
            // Turns the icon about Z by rotationSpeed degrees per second; scaling by deltaTime
            // keeps the speed independent of frame rate.
            refreshIcon.Rotate(0, 0, Time.deltaTime * rotationSpeed);
        }
        #endregion

        #region Callback Router Methods
        public void OnWindowShow()
        {
            // Completes any running tweens first, so reopening the window restarts the scale-in
            // from full scale.
            refreshIcon.DOKill(true);
            refreshBackground.DOKill(true);

            // From() animates from zero scale up to the current scale, so both elements grow in.
            refreshIcon.DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutCirc).From().SetDelay(timeout + 0.1f);
            refreshBackground.DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutCirc).From().SetDelay(timeout);
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Written by Show before Open, so OnWindowShow reads the value for this opening.
        /// </summary>
        private float timeout;
		
        [SerializeField]
        private float rotationSpeed = 35;
        #endregion
    }
}
