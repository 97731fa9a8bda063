/*
 * Shows a card's localized name through the located localization service. The key is
 * LocalizationKey plus "-name", uppercased as a whole, so "abc" becomes "ABC-NAME".
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.UI.Visualizers;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class NameDisplay : DataVisualizer<ICardName>
	{
		[SerializeField] private TextMeshProUGUI cardName;
		private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

		protected override void OnDisplay()
		{
			cardName.text = localization.Reference.GetString(string.Format("{0}-name", Item.LocalizationKey).ToUpper());
		}
	}
}
