/*
 * Panel that pages through one card's levels rather than a whole collection. GetCollection builds
 * five entries from the card's template, levels 1 to 5, and sorts them by level. The start page is
 * the card's current level minus one. Filter options, filter changes and window-show handling are
 * left empty.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Visualizers;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class CardInfoCollectionPanel : CardCollectionPanel<CardInfoCardVisualizer>
	{
		private ServiceReference<GameDataService> gameData;
		private ServiceReference<IDeckManager> deckManager;
		
		private CollectionCard card;
		
		public CollectionCard Card
		{
			// Write-only; CardInfoWindow sets it before displaying the panel.
			set { card = value; }
		}
		
		protected override int StartPage
		{
			// Level 1 maps to page 0; Card must be set before this is read.
			get { return card.Level - 1; }
		}
		
		protected override List<TMP_Dropdown.OptionData> InitFilters()
		{
			return null;
		}

		public override void OnWindowShow()
		{
			
		}

		protected override List<CollectionCard> GetCollection()
		{
			var collection = new List<CollectionCard>();

			// With no card set yet, the panel receives an empty list.
			if (card == null)
				return collection;
			
			// i runs from 1 to 5, giving one entry per level.
			for (int i = 1; i < 6; i++)
			{
				collection.Add(card.CardTemplate.GetCollectionCard(i));
			}
			
			sortBy = CardElement.Level;
			
			return collection;
		}
		
		protected override void FilterDropdownChanged(int arg0)
		{
			
		}
	}
}
