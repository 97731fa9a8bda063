/*
 * From window initialization on, listens for network client errors and reacts only to code 503. It
 * shows a popup with no close button, whose single accept button quits the application. Every
 * other code is ignored.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Primus;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.InfoPopup
{
	public class NetworkErrorHandler : MonoBehaviour, IOnWindowInitialized
	{
		#region Public Methods
		public void OnWindowInitialized(Window window)
		{
			PrimusClientEventManager.ErrorEvent += OnErrorEvent;
		}

        private void OnErrorEvent(int errorCode, string errorMessage)
        {
            switch (errorCode)
            {
                case 503: // maintenance mode
                        // Fetched as a required service at the moment the error arrives.
                        var locale = ServiceLocator.Instance.GetService<ILocalizationService>(true);
                        InfoPopupWindow.Show("MAINTENANCE MODE", locale.GetString("maintenance-mode-message"), new ButtonData("generic_accept", () => Application.Quit()), null, closeButton: false);
                    break;
                default:
                    break;
            }
		}
        #endregion
    }
}
