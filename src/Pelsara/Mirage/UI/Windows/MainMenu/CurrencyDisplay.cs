/*
 * Shows the amount of one configured resource as a localized number while its window is visible.
 * Showing subscribes to amount changes and renders the current amount at once. Hiding
 * unsubscribes, so the text stays frozen while hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Resources;

namespace Pelsara.Mirage.UI.Windows.MainMenu
{
	public class CurrencyDisplay : MonoBehaviour, IOnWindowHide, IOnWindowShow
	{
		#region Variables

		[SerializeField]
		private TextMeshProUGUI amountText = null;

		[SerializeField]
		private ResourceType resourceType = null;

		private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

		/// <summary>
		/// Looked up through the resource type on every access rather than cached.
		/// </summary>
		private Resource resource
		{
			get { return resourceType.Resource; }
		}

        #endregion


        #region Public Methods
        public void OnWindowHide()
		{
			resource.OnAmountChangedEvent -= Display;
		}

		public void OnWindowShow()
		{
			resource.OnAmountChangedEvent += Display;
			Display(resource.Amount);
		}
        #endregion

        #region Private Methods

        private void Display(int newAmount)
		{
			amountText.text = localization.Reference.LocalizeNumber(newAmount);
		}
        #endregion
    }
}
