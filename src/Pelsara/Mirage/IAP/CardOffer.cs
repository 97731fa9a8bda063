/*
 * Represents one card sold in the shop as a consumable product in the Packs category, identified
 * by its offer index. Purchase subscribes to the card-item listener, to network error events and
 * to a five-second timeout, then sends a buy request for the index. The returned promise is
 * settled by whichever of the three happens first. Each outcome unsubscribes the error handler and
 * removes the card-item callback. On success, the resource changes are also reported as an economy
 * transaction before the promise resolves. CompareTo orders offers by offer index.
 */
using System;
using System.Collections.Generic;
using Promises;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Exceptions;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.Shop;
using Pelsara.Primus;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Pelsara.Mirage.IAP
{
  public class CardOffer : IComparable, IProduct
  {
    ServiceReference<MultiplayerService> multiplayerService = new ServiceReference<MultiplayerService>();
    ServiceReference<ICardConfigManager> cardConfigManager = new ServiceReference<ICardConfigManager>();
    private int offerIndex;

    public CardOffer(int offerIndex, string cardId, int cost, string resource)
    {
      // The offer index is both the value sent in the buy request and the key used by CompareTo.
      this.offerIndex = offerIndex;
      ProductId = cardId;
      Cost = cost;
      Resource = resource;
    }

    public string ProductId
    {
      get;
      private set;
    }

    public string Resource
    {
      get;
      private set;
    }

    public int Cost
    {
      get;
      private set;
    }

    public List<Reward> Rewards
    {
      get;
      private set;
    }

    public bool Limited
    {
      get
      {
        return false;
      }
    }

    public DateTime Expiration
    {
      get
      {
        return new DateTime();
      }
    }

    public string Title
    {
      get;
      private set;
    }

    public string Description
    {
      get;
      private set;
    }

    public ProductType ProductType
    {
      get
      {
        return ProductType.Consumable;
      }
    }

    public ShopCategory Category
    {
      get
      {
        return ShopCategory.Packs;
      }
    }

    public void Initialize()
    {
      // Requires ICardConfigManager to be registered. The title is the CardName of the template
      // whose id is held in ProductId.
      Title = cardConfigManager.Reference.GetCardTemplate(ProductId).CardName;
    }

    public void Update(IProduct product)
    {

    }

    public IPromise Purchase()
    {
      Promise promise = new Promise();
      // The routine and both callbacks are declared as null first, so each handler can refer to
      // the others and unsubscribe itself.
      Routine timeoutRoutine = null;

      Action<UserDataUpdate> receiveCardOfferBoughtCallback = null;
      Action<int, string> networkErrorCallback = null;

      networkErrorCallback = (int errorCode, string errorMessage) =>
      {
        PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
        timeoutRoutine.Stop();
        promise.Reject(new NetworkErrorException(errorCode, errorMessage));
        multiplayerService.Reference.GetListener<ReceiveCardItemListener>().RemoveCallback(receiveCardOfferBoughtCallback);
      };

      PrimusClientEventManager.ErrorEvent += networkErrorCallback;

      // If there is no reply and no error within five seconds, the promise is rejected with
      // TimeoutException. The routine needs no Stop here because it has already finished.
      timeoutRoutine = Routine.WaitForSeconds(5f, () =>
      {
        PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
        promise.Reject(new TimeoutException());
        multiplayerService.Reference.GetListener<ReceiveCardItemListener>().RemoveCallback(receiveCardOfferBoughtCallback);
      });

      receiveCardOfferBoughtCallback = (UserDataUpdate userDataUpdate) =>
      {
        PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
        timeoutRoutine.Stop();

        multiplayerService.Reference.GetListener<ReceiveCardItemListener>().RemoveCallback(receiveCardOfferBoughtCallback);

        // Copies every resource change into a new dictionary and wraps it in an update that
        // carries only those changes; that update is what gets reported as the economy
        // transaction.
        Dictionary<string, DataUpdate> resourceChanges = new Dictionary<string, DataUpdate>();
        userDataUpdate.ForEachResourceChange((resourceId, dataUpdate) =>
        {
          resourceChanges[resourceId] = dataUpdate;
        });

        UserDataUpdate fakeDataUpdate = new UserDataUpdate(null, null, resourceChanges, null, null);
        KongAnalyticsService analyticsService = ServiceLocator.Instance.GetService<KongAnalyticsService>();
        analyticsService.EconomyTransaction("Card Offer", ProductId, "Store", fakeDataUpdate);

        promise.Resolve();
      };

      multiplayerService.Reference.GetListener<ReceiveCardItemListener>().AddCallback(receiveCardOfferBoughtCallback);
      // The callback is added before the request is sent, so it is already in place when a reply
      // arrives.
      multiplayerService.Reference.SendBuyCardOffer(offerIndex);

      return promise;
    }

    public int CompareTo(object arg)
    {
      var obj = arg as CardOffer;
      if (obj == null)
      {
        // A null argument, or an object that is not a CardOffer, compares as equal.
        return 0;
      }

      return offerIndex.CompareTo(obj.offerIndex);
    }
  }
}
