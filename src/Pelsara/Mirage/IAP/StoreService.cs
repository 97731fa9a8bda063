/*
 * Bridges shop products and Unity IAP for real-money purchases. Initialize registers every
 * StoreProduct that has a store id, and the store later calls OnInitialized to link each product
 * or drop it from the shop. Purchase records a pending promise keyed by store id and starts the
 * store purchase; the store then calls ProcessPurchase, which sends the receipt to the server and
 * confirms the transaction once the server replies, or OnPurchaseFailed, which rejects the
 * promise. The controller fields are static, so every instance shares them.
 */
using System;
using UnityEngine;
using Pelsara.Mirage.Shop;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing;
using System.Linq;
using Pelsara.Framework.External;
using Promises;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Network;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Primus;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.Exceptions;

namespace Pelsara.Mirage.IAP
{
    public class StoreService : IStoreListener
    {
        ServiceReference<IShopService> shopService;
        ServiceReference<MultiplayerService> multiplayerService;
        ServiceReference<KongAnalyticsService> analyticsService;

        /// <summary>
        /// Both are set only in OnInitialized, and IsInitialized requires both.
        /// </summary>
        private static UnityEngine.Purchasing.IStoreController storeController;
        private static IExtensionProvider extensionProvider;

        /// <summary>
        /// Keyed by the store-specific id registered with the builder, which Unity reports back as
        /// definition.id.
        /// </summary>
        private Dictionary<string, StoreProduct> productsByStoreId = new Dictionary<string, StoreProduct>();
        /// <summary>
        /// At most one pending promise per store id; each entry is removed when its promise
        /// settles.
        /// </summary>
        private Dictionary<string, Promise> pendingPurchases = new Dictionary<string, Promise>(); 

        public void Initialize(ServerStartupData startupData)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // sets the products that are actually IAP products between the server and store. 
            // If we can't find the ID between the shop service and the store, we won't set it up here.
            foreach (StoreProduct product in shopService.Reference.GetAllProducts().OfType<StoreProduct>())
            {
                // Products without a store id are skipped here and removed from the shop in
                // OnInitialized.
                if(product.StoreProductId == null)
                {
                    continue;
                }
                // Every product is registered as Consumable regardless of its own ProductType.
                builder.AddProduct(product.StoreProductId, ProductType.Consumable);
            }
            // Unity IAP answers asynchronously through OnInitialized or OnInitializeFailed on this
            // listener.
            UnityPurchasing.Initialize(this, builder);
        }

        // call only after the store has been initialized
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            extensionProvider = extensions;

            // finds the starting products we need
            foreach (StoreProduct product in shopService.Reference.GetAllProducts().OfType<StoreProduct>())
            {
                if(product.StoreProductId == null)
                {
                    Debug.LogErrorFormat("StoreID not set for {0} ID: {1}", product.Title, product.ProductId);
                    shopService.Reference.RemoveProduct(product);
                    continue;
                }
                // A product the store did not return is removed from the shop service and never
                // linked.
                UnityEngine.Purchasing.Product iapProduct = controller.products.WithID(product.StoreProductId);
                if (iapProduct == null)
                {
                    Debug.LogErrorFormat("StoreID not found in External Store for {0} ID: {1}", product.Title, product.ProductId);
                    shopService.Reference.RemoveProduct(product);
                    continue;
                }
                product.Initialize(iapProduct);
                // Add throws if two products share a store id, so store ids must be unique.
                productsByStoreId.Add(product.StoreProductId, product);
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogFormat("Unity IAP initialisation failed with following error: {0}", error.ToString());
            // if somehow this failed, the store should be left unintialized and all attempts to buy. 
        }

        bool IsInitialized()
        {
            return storeController != null && extensionProvider != null;
        }

        public IPromise Purchase(StoreProduct product)
        {
            Promise promise = new Promise();

            // Any exception here, including the ArgumentException from AddPendingPurchase when the
            // same store id is already pending, is caught below, reported to analytics and rejects
            // the promise.
            try
            {
                // If Purchasing has been initialized ...
                if (IsInitialized())
                {
                    // ... look up the Product reference with the general product identifier the purchase is for.
                    UnityEngine.Purchasing.Product iapProduct = product.IAPProduct;

                    // If the look up found a product for this device's store and that product is ready to be sold ... 
                    if (iapProduct != null && iapProduct.availableToPurchase)
                    {
                        // The start is reported before the pending entry is added, so a duplicate
                        // purchase records both a start and an unsuccessful event.
                        analyticsService.Reference.StartPurchase(product, 1);
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", iapProduct.definition.storeSpecificId));

                        // add our pending purchase to determine later if something went wrong
                        AddPendingPurchase(promise, product.StoreProductId);

                        // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                        storeController.InitiatePurchase(iapProduct);
                    }
                    // ... report the product look-up failure situation  
                    else
                    {
                        analyticsService.Reference.PurchaseUnsuccessful(product, "product not found or available");
                        string error = "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase";
                        Debug.Log(error);
                        // Rejected before Purchase returns, so callers see the failure at once.
                        promise.Reject(new Exception(error));
                    }
                }
                // Otherwise ...
                else
                {
                    analyticsService.Reference.PurchaseUnsuccessful(product, "purchasing not initialized");
                    // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                    string error = "BuyProductID FAIL. Not initialized.";
                    Debug.Log(error);
                    promise.Reject(new Exception(error));
                }
            }
            catch(Exception exception)
            {
                analyticsService.Reference.PurchaseUnsuccessful(product, exception.Message);
                promise.Reject(exception);
            }

            // On the success path the promise is still pending; ProcessPurchase or
            // OnPurchaseFailed settles it later.
            return promise;
        }
            

        // handles Unity IAP purchase events
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // The overload below handles both a purchase started by Purchase and one that has no
            // pending promise.
            return ProcessPurchase(args.purchasedProduct);
        }

        // handles Unity IAP purchase events
        private PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.Product iapProduct)
        {
            if (productsByStoreId.ContainsKey(iapProduct.definition.id))
            {
                StoreProduct product = productsByStoreId[iapProduct.definition.id];

                Promise pendingPromise;
                // With a pending promise from Purchase, receipt verification settles it; without
                // one, the receipt is still verified and confirmed but no caller is notified.
                if(pendingPurchases.TryGetValue(iapProduct.definition.id, out pendingPromise))
                {
                    System.Action resolve = () => 
                    {
                        // The state check avoids settling a promise twice if another path got
                        // there first; in that case only an error is logged.
                        if (pendingPromise.CurState == Promise.State.Pending)
                        {
                            pendingPromise.Resolve();
                        }
                        else
                        {
                            Debug.LogErrorFormat("The promise was already {0} by some other process!", pendingPromise.CurState.ToString());
                        }
                    };

                    System.Action<Exception> reject = (exception) =>
                    {
                        if (pendingPromise.CurState == Promise.State.Pending)
                        {
                            pendingPromise.Reject(exception);
                        }
                        else
                        {
                            Debug.LogErrorFormat("The promise was already {0} by some other process!", pendingPromise.CurState.ToString());
                        }
                    };

                    VerifyReceipt(product).Then(resolve).Catch(reject);
                }
                else
                {
                    VerifyReceipt(product);

                }
                // Pending makes Unity IAP keep the transaction open until ConfirmPendingPurchase
                // runs in ReceiptVerified after the server accepts the receipt.
                return PurchaseProcessingResult.Pending;
            }
            else
            {
                analyticsService.Reference.PurchaseUnsuccessful(iapProduct, "Unrecognized product");
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", iapProduct.definition.id));
                // Complete lets Unity IAP finish a transaction for an id this service does not
                // know.
                return PurchaseProcessingResult.Complete;
            }
        }

        public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
        {
            Promise promise;
            // Only a purchase started through Purchase has a promise to reject; analytics and the
            // log run either way.
            if(pendingPurchases.TryGetValue(product.definition.id, out promise))
            {
                if (promise.CurState == Promise.State.Pending)
                {
                    promise.Reject(new PurchaseFailureException(failureReason));
                }
                else
                {
                    Debug.LogErrorFormat("The promise was already {0} by some other process!", promise.CurState.ToString());
                }
            }
            analyticsService.Reference.PurchaseUnsuccessful(product, failureReason.ToString());
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }

        private IPromise VerifyReceipt(StoreProduct product)
        {
            ReceiptData receipt = null;
            UnityReceiptData receiptData = null;
            // If the receipt JSON does not parse, receipt stays null and null is sent to the
            // server.
            if(JsonWrapperExt.FromJson(product.IAPProduct.receipt, ref receiptData))
            {
                // The server receives the lowercased shop product id, not the store id.
                receipt = receiptData.GetReceiptData(product.ProductId.ToLower());
            }

            // A failed exchange is reported through ReceiptFailed; a server reply goes to
            // ReceiptVerified, which confirms the transaction.
            return SendReceipt(receipt, product).Catch((exception) => {
                ReceiptFailed(product, exception);
            }).Then((receiveStoreItemData) => {
                return ReceiptVerified(receiveStoreItemData, product);
            });
        }

        public IPromise<ReceiveStoreItemData> SendReceipt(ReceiptData receipt, StoreProduct product)
        {
            // send the receipt data up to the server
            Promise<ReceiveStoreItemData> promise = new Promise<ReceiveStoreItemData>();

            // setup network error listener
            Action<int, string> networkErrorCallback = null;
            Action<ReceiveStoreItemData> receiveStoreItemCallback = null;
            // Settles on whichever comes first, a client network error or a store-item reply; each
            // handler removes both subscriptions so the other does not run afterwards.
            networkErrorCallback = (errorCode, errorMessage) => 
            {
                PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
                multiplayerService.Reference.GetListener<ReceiveStoreItemListener>().RemoveCallback(receiveStoreItemCallback);
                promise.Reject(new Exceptions.NetworkErrorException(errorCode, errorMessage));
            };

            receiveStoreItemCallback = (ReceiveStoreItemData receiveStoreItemData) =>
            {
                PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
                multiplayerService.Reference.GetListener<ReceiveStoreItemListener>().RemoveCallback(receiveStoreItemCallback);
                promise.Resolve(receiveStoreItemData);
            };

            // Both handlers are hooked up before the request is sent so an immediate reply or
            // error is caught.
            PrimusClientEventManager.ErrorEvent += networkErrorCallback;
            multiplayerService.Reference.GetListener<ReceiveStoreItemListener>().AddCallback(receiveStoreItemCallback);
            multiplayerService.Reference.SendStorePurchase(receipt);
            return promise;
        }

        IPromise ReceiptVerified(ReceiveStoreItemData receiveStoreItemData, StoreProduct product)
        {
            Debug.Log("SENDING KONG ANALYTICS: PURCHASE SUCCESS");
            analyticsService.Reference.PurchaseSuccessful(product);
            analyticsService.Reference.EconomyTransaction("IAP", product.Title, "Store", receiveStoreItemData.userDataUpdate);
        
            // Confirms every product id the server lists, ending those pending transactions in
            // Unity IAP; ids the controller does not know are skipped.
            for(int i = 0; i < receiveStoreItemData.products.Length; i++)
            {
                UnityEngine.Purchasing.Product iapProduct = storeController.products.WithID(receiveStoreItemData.products[i]);
                if(iapProduct != null)
                {
                    storeController.ConfirmPendingPurchase(iapProduct);
                }
            }
            
            // Already resolved, so the chain in ProcessPurchase resolves the pending purchase
            // right after confirmation.
            return Promise.Resolved();
        }

        void ReceiptFailed(StoreProduct product, Exception exception)
        {
            Debug.Log("SENDING KONG ANALYTICS: RECEIPT FAIL");
            // Only analytics is told; nothing is confirmed, so the IAP transaction stays pending.
            analyticsService.Reference.PurchaseReceiptFailed(product);
        }

        void AddPendingPurchase(Promise promise, string storeId)
        {
            // Dictionary.Add throws if this store id already has a pending purchase; Purchase
            // catches that and rejects the new promise.
            pendingPurchases.Add(storeId, promise);
            // Either outcome removes the entry, so the id can be bought again once the promise
            // settles.
            promise.Then(() => 
            {
                pendingPurchases.Remove(storeId);
            }).Catch((_) => 
            {
                pendingPurchases.Remove(storeId);
            });
        }
    }
}
