/*
 * Main shop page that splits its category's products into limited offers and regular products and
 * fills a separate layout for each. It also reports and clears the shop service's new
 * timed-products state.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Shop;
using Pelsara.Mirage.UI.Widgets.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Shop
{
	public class ShopCategoryMain : ShopCategoryPage
	{
		#pragma warning disable 0649
		[SerializeField]
		private ProductVisualizer visualizerPrefab;
		[SerializeField]
		private LayoutGroup layoutGroup;
		[SerializeField]
		private ProductVisualizer limitedOfferPrefab;
		[SerializeField]
		private LayoutGroup limitedOfferLayoutGroup;
		#pragma warning restore 0649

		private readonly ServiceReference<IShopService> shopService = new ServiceReference<IShopService>();

		protected override ShopCategory Category
		{
			get { return ShopCategory.Main; }
		}

		protected override void OnDisplay()
		{
			// Must run first: the base call refills Products for this category, and the split
			// below reads that list.
			base.OnDisplay();
			var products = new List<IProduct>();
			var limitedProducts = new List<IProduct>();
			for (int i = 0; i < Products.Count; i++)
			{
				if (Products[i].Limited)
				{
					limitedProducts.Add(Products[i]);
					continue;
				}
				products.Add(Products[i]);
			}
			// The limited-offer section is hidden entirely when no limited products exist, rather
			// than shown empty.
			if (limitedProducts.Count > 0)
			{
				limitedOfferLayoutGroup.Populate<IProduct, ProductVisualizer>(limitedProducts, limitedOfferPrefab.gameObject, null, false);
				limitedOfferLayoutGroup.gameObject.SetActive(true);
			}
			else
			{
				limitedOfferLayoutGroup.gameObject.SetActive(false);
			}
            layoutGroup.Populate<IProduct, ProductVisualizer>(products, visualizerPrefab.gameObject, null, false);
		}

		protected override void OnHide()
		{
			// Leaving the page marks timed products as seen, which changes what HasNewItems and
			// ShopWindow.Show get from the service afterwards.
			shopService.Reference.UpdateTimedProductsSeen();
		}

		protected override void OnShow()
		{
		}

		public override bool HasNewItems()
		{
			return shopService.Reference.HasNewTimedProductsAvailable();
		}

		private void OnDestroy()
		{
			// Clears both layouts that OnDisplay populated.
			layoutGroup.Clear();
			limitedOfferLayoutGroup.Clear();
		}
	}
}
