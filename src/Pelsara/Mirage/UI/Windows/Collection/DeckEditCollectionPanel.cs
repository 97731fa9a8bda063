/*
 * Collection panel used while editing a deck: showing the window does not touch the dropdowns,
 * clicking a card does nothing, and filter options are limited to one kingdom. Every filter choice
 * also drops cards not in the collection.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class DeckEditCollectionPanel : CardCollectionPanel<DeckEditCollectionCard>
	{
		public Kingdom Kingdom { set { kingdom = value; } }

		private ServiceReference<GameDataService> gameData;
		private ServiceReference<IDeckManager> deckManager;

		private List<TMPro.TMP_Dropdown.OptionData> usedFilters;

		/// <summary>
		/// Must be set before filters are refreshed, because InitFilters reads it.
		/// </summary>
		private Kingdom kingdom;

		public override void OnWindowShow()
		{
		}

		protected override void OnCardClicked(CollectionCard card)
		{
		}

		/// <summary>
		/// Keeps only options whose filter is the enum default or equal to the set kingdom; the
		/// kept list is stored for FilterDropdownChanged.
		/// </summary>
		protected override List<TMPro.TMP_Dropdown.OptionData> InitFilters()
		{
			usedFilters = new List<TMPro.TMP_Dropdown.OptionData>();
			for (int i = 0; i < filterOptions.Count; i++)
			{
				if (filterOptions[i].filter == default(Kingdom) || filterOptions[i].filter == kingdom)
				{
					usedFilters.Add(filterOptions[i]);
				}
			}
			return usedFilters;
		}

		protected override void FilterDropdownChanged(int arg0)
		{
			// Indexes the reduced list, because the dropdown shows only the kept options and their
			// positions no longer match filterOptions.
			FilterOption filterOption = (FilterOption)usedFilters[arg0];
			filters = new Filter[2];
			filters[0] = new ExcludeNotInCollectionFilter();
			filters[1] = new OnlyShowKingdomFilter(filterOption.filter);
			Display();
		}
	}
}
