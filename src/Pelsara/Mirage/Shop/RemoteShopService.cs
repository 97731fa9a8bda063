/*
 * Keeps the client's shop catalogue keyed by product ID and reports whether offers are new since
 * the user last saw them. Initialize loads the startup shop config, then applies the user's offers
 * through the same handler used for later product messages. That handler replaces card offers
 * wholesale, removes purchased consumables, and refreshes timed offers or drops those near expiry.
 * "New" means a string built from the current offers differs from the one the Update...Seen
 * methods saved in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Timers;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Pelsara.Mirage.Shop {
	public class RemoteShopService : IShopService {
		
		private const string PREFS_SHOPOFFERS = "shownshopoffers";
		private const string PREFS_CARDS = "showncardoffers";
		
		public DateTime ServerTime => serverTime;
		
		private bool initialized;
		private Dictionary<string, IProduct> productIdToProduct;
		
		private ServiceReference<MultiplayerService> multiplayerService;
		private ServiceReference<TimerService> timerService;

		private DateTime serverTime;

		public void Initialize(ServerStartupData startupData) {
			// A repeated call logs a warning and leaves the catalogue as it is.
			if (initialized) {
				UnityEngine.Debug.LogWarning("The service was already initialized.");
				return;
			}
			
			multiplayerService.Reference.GetListener<ReceiveUserProductsListener>().AddCallback(OnUserProductsReceived);
			
			productIdToProduct = new Dictionary<string, IProduct>();
			foreach (IProduct product in startupData.ShopConfig.Values) {
				productIdToProduct[product.ProductId] = product;
				product.Initialize();
			}
			// serverTime is set from the local clock at initialization.
			serverTime = DateTime.Now;
			initialized = true;
			
			CardOffer[] cardOffers;
			IProduct[] updatedTimedOffers;
			string[] purchasedConsumableIds;
			MessageDataUtility.ParseShopProducts(startupData.UserProfileData.Offers, out cardOffers, out updatedTimedOffers, out purchasedConsumableIds);
			OnUserProductsReceived(cardOffers, updatedTimedOffers, purchasedConsumableIds);
		}

		private void OnUserProductsReceived(CardOffer[] cardOffers, IProduct[] updatedTimedOffers, string[] purchasedConsumableIds) {
			// Remove all card offers
			CardOffer[] allCardOffers = GetAllProducts().OfType<CardOffer>().ToArray();
			foreach (CardOffer cardOffer in allCardOffers) {
				productIdToProduct.Remove(cardOffer.ProductId);
			}

			// Add new card offers
			foreach (CardOffer cardOffer in cardOffers) {
				// Null entries from the parsed message are skipped.
				if (cardOffer == null) continue;
				productIdToProduct[cardOffer.ProductId] = cardOffer;
				cardOffer.Initialize();
			}
			
			// Remove consumables
			foreach (string purchasedConsumableId in purchasedConsumableIds) {
				if (productIdToProduct.ContainsKey(purchasedConsumableId)) {
					productIdToProduct.Remove(purchasedConsumableId);
				}
			}

			var timerService = ServiceLocator.Instance.GetService<TimerService>(true);
			foreach (IProduct updatedTimedOffer in updatedTimedOffers) {
				// Timed offers that were already bought are not updated.
				if (purchasedConsumableIds.Contains(updatedTimedOffer.ProductId)) {
					continue;
				}
				
				// Offers with under 10 seconds left by server time are removed; for example, an
				// expiry 9.5 s ahead is dropped. Otherwise an existing entry takes the new data,
				// and unknown IDs are not added.
				if ((updatedTimedOffer.Expiration - timerService.CurrentServerTime).TotalSeconds < 10d) {
					productIdToProduct.Remove(updatedTimedOffer.ProductId);
				} else if (productIdToProduct.ContainsKey(updatedTimedOffer.ProductId)) {
					productIdToProduct[updatedTimedOffer.ProductId].Update(updatedTimedOffer);
				}
			}
		}

		public void RemoveProduct(IProduct product) {
			productIdToProduct.Remove(product.ProductId);
		}

		public IProduct GetProduct(string productId) {
			IProduct product = null;
			productIdToProduct.TryGetValue(productId, out product);
			return product;
		}

		public IProduct[] GetAllProducts() {
			return productIdToProduct.Values.ToArray();
		}
		
		public List<T> GetAllProducts<T>() where T : IProduct {
			return productIdToProduct.Values.OfType<T>().ToList();
		}

		public void BuyShopItem(string packageId) {
			multiplayerService.Reference.SendBuyShopItem(packageId);
		}
		
		private string GetOfferString() {
			string retval = string.Empty;
			foreach (var product in GetAllProducts()) {
				// Only unexpired products count. Each adds its ID plus its expiry date, so a new
				// offer or a changed expiry day changes the string.
				if (product.Expiration >= timerService.Reference.CurrentServerTime) {
					retval += product.ProductId + product.Expiration.ToShortDateString();
				}
			}
			return retval;
		}

		private string GetCardsString() {
			string retval = string.Empty;
			
			List<CardOffer> cardOffers = this.GetAllProducts<CardOffer>();
			// Sorted so that the same set of card offers gives the same string whatever the
			// dictionary order.
			cardOffers.Sort();
			foreach (var product in cardOffers) {
				retval = retval + product.ProductId;
			}

			return retval;
		}

		public bool HasNewOffers() {
			return HasNewCardOffersAvailable() || HasNewTimedProductsAvailable();
		}

		public bool HasNewTimedProductsAvailable() {
			string localVersion = PlayerPrefs.GetString(PREFS_SHOPOFFERS, string.Empty);
			string serverVersion = GetOfferString();
			// If no offer currently counts, this reports false even when a different value was
			// saved earlier.
			if (string.IsNullOrEmpty(serverVersion)) {
				return false;
			}

			return localVersion != serverVersion;
		}
		
		public bool HasNewCardOffersAvailable() {
			string localVersion = PlayerPrefs.GetString(PREFS_CARDS, string.Empty);
			string serverVersion = GetCardsString();
			if (string.IsNullOrEmpty(serverVersion)) {
				return false;
			}
			
			return localVersion != serverVersion;
		}
		
		public void UpdateTimedProductsSeen() {
			// Saves the current string, so HasNewTimedProductsAvailable returns false until the
			// offers change.
			PlayerPrefs.SetString(PREFS_SHOPOFFERS, GetOfferString());
		}
		
		public void UpdateCardOffersSeen() {
			PlayerPrefs.SetString(PREFS_CARDS, GetCardsString());
		}

	}
}
