/*
 * Product bought with an in-game resource: Purchase sends a buy request through the multiplayer
 * service and settles its promise on whichever comes first of a network error, a five-second
 * timeout or a shop-item update from the server. Each of the three handlers unhooks the others
 * before settling, and a successful update also records an economy transaction.
 */
using System;
using Promises;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Shop;
using Pelsara.Primus;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Analytics;

namespace Pelsara.Mirage.IAP
{
	public class ShopProduct : Product
	{	
        public string Resource { get; private set; }

        public int Cost { get; private set; }

        ServiceReference<MultiplayerService> multiplayerService;

        public ShopProduct(string id, ProductConfigData data) : base(id, data)
        {
            this.Cost = data.cost;
            this.Resource = data.resource;
        }

        public override IPromise Purchase()
        {
            // The handler variables are declared before assignment so each lambda can name the
            // others, and itself, when unsubscribing; their values are read when a handler runs,
            // not when it is created.
            Promise promise = new Promise();

            // Prep the timeout routine
            Routine timeoutRoutine = null;

            // Prep the listener
            Action<UserDataUpdate> receiveShopItemCallback = null;

            // Prep for error callback
            Action<int, string> networkErrorCallback = null;
            // Stopping the timeout and removing the shop-item listener here means neither a late
            // reply nor the timer can settle the promise a second time.
            networkErrorCallback = (errorCode, errorMessage) =>
            {
                // Remove Callbacks
                PrimusClientEventManager.ErrorEvent -= networkErrorCallback;

                // Kill timeout routine
                timeoutRoutine.Stop();

                // Remove Callbacks
                multiplayerService.Reference.GetListener<ReceiveShopItemListener>().RemoveCallback(receiveShopItemCallback);

                // Reject our promise
                promise.Reject(new Exceptions.NetworkErrorException(errorCode, errorMessage));
            };

            // Add the callback
            PrimusClientEventManager.ErrorEvent += networkErrorCallback;

            // Start our timeout routine
            timeoutRoutine = Routine.WaitForSeconds(5.0f, () =>
            {
                // Remove Callbacks
                PrimusClientEventManager.ErrorEvent -= networkErrorCallback;

                // Remove Callbacks
                multiplayerService .Reference.GetListener<ReceiveShopItemListener>().RemoveCallback(receiveShopItemCallback);

                // Reject promise
                promise.Reject(new TimeoutException());
            });

            // Setup the callback
            receiveShopItemCallback = (UserDataUpdate userDataUpdate) =>
            {
                // Remove Callbacks
                PrimusClientEventManager.ErrorEvent -= networkErrorCallback;

                // Kill timeout routine
                timeoutRoutine.Stop();

                // Remove Callbacks
                multiplayerService.Reference.GetListener<ReceiveShopItemListener>().RemoveCallback(receiveShopItemCallback);

                // Packs and any category without its own case are labeled Card Pack; only
                // SoftCurrency gets Soft Currency Pack.
                string type;
                switch (this.Category)
                {
                    case ShopCategory.Packs:
                    default:
                        type = "Card Pack";
                        break;
                    case ShopCategory.SoftCurrency:
                        type = "Soft Currency Pack";
                        break;
                }

                // Send our analytics
                KongAnalyticsService kongAnalyticsService = ServiceLocator.Instance.GetService<KongAnalyticsService>(true);
                // The analytics service is fetched from the service locator at reply time and
                // given this product's id and the server's user data update.
                kongAnalyticsService.EconomyTransaction(type, ProductId, "Store", userDataUpdate);
            
                // Resolve our promise
                promise.Resolve();
            };

            // Add callback
            multiplayerService.Reference.GetListener<ReceiveShopItemListener>().AddCallback(receiveShopItemCallback);

            // Send it!
            multiplayerService.Reference.SendBuyProduct(this);

            // Returned still pending; the shop-item listener was added before the request went
            // out, so even an immediate reply reaches it.
            return promise;
        }
    }
}
