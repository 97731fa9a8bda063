/*
 * Real-money product tied to a Unity IAP product: it picks the platform's store id at
 * construction, is linked to the store's product by StoreService once the store initializes, and
 * hands Purchase to StoreService.
 */
using Promises;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Primus;
using Pelsara.Framework.Routines;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Pelsara.Mirage.IAP
{
	public class StoreProduct : Product
	{	
        public string StoreProductId { get; private set; }

        public UnityEngine.Purchasing.Product IAPProduct { get; private set; }

        ServiceReference<StoreService> storeService;

        public StoreProduct(string id, ProductConfigData data) : base(id, data)
        {
            // Android uses the google field; every other platform, including the editor, uses the
            // itunes field.
            if(Application.platform == RuntimePlatform.Android)
            {
                this.StoreProductId = data.google;
            }
            else
            {
                this.StoreProductId = data.itunes;
            }
        }

        /// <summary>
        /// Separate from the base Initialize(); this only stores the IAP product found by
        /// StoreService.
        /// </summary>
        public void Initialize(UnityEngine.Purchasing.Product product)
        {
            this.IAPProduct = product;
        }

        public override IPromise Purchase()
        {
            return storeService.Reference.Purchase(this);
        }
    }
}
