/*
 * Builds the shop page for packs and single-card offers from the category's product list.
 * OnDisplay sorts Products by type: ShopProducts fill the pack layout through ProductVisualizer,
 * and CardOffers fill the card layout through CardOfferVisualizer. A notice appears when there are
 * no card offers. Hiding the page marks card offers as seen in the shop service, and that service
 * also answers whether the page has new items.
 */
using System.Linq;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.Shop;
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.UI.Core;

namespace Pelsara.Mirage.UI.Windows.Shop {
	public class ShopCategoryCards : ShopCategoryPage {
		protected override ShopCategory Category { get { return ShopCategory.Packs; } }

		[SerializeField] private CardOfferVisualizer cardOfferVisualizer;
		[SerializeField] private LayoutGroup cardOfferLayoutGroup;
		[SerializeField] private Text noCardOffersText;

		[SerializeField] private ProductVisualizer packOfferVisualizer;
		[SerializeField] private LayoutGroup packOfferLayoutGroup;

		private ServiceReference<IShopService> shopService = new ServiceReference<IShopService>();

		protected override void OnDisplay() {
			base.OnDisplay ();

			// ShopProducts are cast to IProduct because ProductVisualizer takes that type.
			var packOffers = Products.OfType<ShopProduct>().Cast<IProduct>().ToList();
			packOfferLayoutGroup.Populate (packOffers, packOfferVisualizer.gameObject);

			var cardOffers = Products.OfType<CardOffer>().ToList();
			cardOfferLayoutGroup.Populate (cardOffers, cardOfferVisualizer.gameObject);
			// The notice shows only when the card offer list is empty.
			noCardOffersText.gameObject.SetActive(cardOffers.IsEmpty());
		}

		protected override void OnShow() { }

		protected override void OnHide() {
			// Marking offers as seen on hide, not on show, means HasNewItems stays true while the
			// page is open.
			shopService.Reference.UpdateCardOffersSeen();
		}

		public override bool HasNewItems() {
            return shopService.Reference.HasNewCardOffersAvailable();
        }

		private void OnDestroy() {
			cardOfferLayoutGroup.Clear();
			packOfferLayoutGroup.Clear();
		}
	}
}
