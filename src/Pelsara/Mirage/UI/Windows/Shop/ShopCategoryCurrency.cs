/*
 * Builds a currency shop page for one resource type. It splits the products into a single featured
 * best offer and the rest. The page counts as the hard-currency category when the resource is
 * Gems, and as soft currency otherwise. OnDisplay picks the product whose first reward has the
 * largest amount, shows it in the best-offer layout and fills the regular layout with the others.
 */
using System.Collections.Generic;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Resources;
using UnityEngine;
using Pelsara.UI.Core;
using UnityEngine.UI;
using System.Linq;

namespace Pelsara.Mirage.UI.Windows.Shop {
	public class ShopCategoryCurrency : ShopCategoryPage {
		[SerializeField] private ResourceType resourceType;

		private Resource resource { get { return resourceType.Resource; } }

		private bool isHardCurrency { get { return resource is Gems; } }

		/// <summary>
		/// Gems select HardCurrency, and any other resource selects SoftCurrency.
		/// </summary>
		protected override ShopCategory Category { get { return isHardCurrency ? ShopCategory.HardCurrency : ShopCategory.SoftCurrency; } }

		[SerializeField] private ProductVisualizer bestOfferVisualizerPrefab;
		[SerializeField] private LayoutGroup bestOfferLayoutGroup;

		[SerializeField] private ProductVisualizer visualizerPrefab;
		[SerializeField] private LayoutGroup layoutGroup;

		protected override void OnDisplay() {
			base.OnDisplay();
			var list = Products.Cast<IProduct>().ToList();
            
			IProduct bestProduct = null;
			var currentAmount = 0;

			// Each product must have at least one reward. Because the comparison is strict, ties
			// keep the earliest product. For amounts 100, 500, 500 and 200, the second product is
			// chosen.
			for(var i = 0; i < list.Count; i++) {
				if(list[i].Rewards[0].Amount > currentAmount) {
					bestProduct = list[i];
					currentAmount = list[i].Rewards[0].Amount;
				}
			}
			// Taking out the best product keeps it from showing in both layouts.
			list.Remove(bestProduct);

			bestOfferLayoutGroup.Populate(new List<IProduct> { bestProduct }, bestOfferVisualizerPrefab.gameObject);

			layoutGroup.Populate(list, visualizerPrefab.gameObject);
		}

		protected override void OnShow() { }

		protected override void OnHide() { }

		private void OnDestroy() {
			bestOfferLayoutGroup.Clear();
			layoutGroup.Clear();
		}
	}
}
