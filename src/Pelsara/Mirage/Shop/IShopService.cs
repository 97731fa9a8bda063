/*
 * Shop service contract: initialized from server startup data, it lists and removes products and
 * tracks whether new offers, timed products and card offers were seen.
 */
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;

namespace Pelsara.Mirage.Shop
{
	public interface IShopService
	{
		void Initialize(ServerStartupData startupData);
		void RemoveProduct(IProduct product);
		IProduct[] GetAllProducts();
		bool HasNewOffers();
		bool HasNewTimedProductsAvailable();
		bool HasNewCardOffersAvailable();
		void UpdateTimedProductsSeen();
		void UpdateCardOffersSeen();
	}
}
