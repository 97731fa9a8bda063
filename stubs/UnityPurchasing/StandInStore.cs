// Stand-in for Unity IAP (the platform store behind IStoreController): answers every purchase unpaid (PaymentDeclined) unless a test sets PayPurchases; a paid purchase comes back next frame through ProcessPurchase with a receipt in Unity's shape.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public sealed class StandInStore : IStoreController, IExtensionProvider
	{
		public static bool PayPurchases = false;

		private readonly IStoreListener listener;
		private readonly ProductCollection productCollection;
		private int purchaseCount;

		internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in definitions)
			{
				products.Add(new Product(definition));
			}
			productCollection = new ProductCollection(products);
		}

		public ProductCollection products
		{
			get { return productCollection; }
		}

		/// <summary>
		/// There is no check for a product that cannot be bought or a purchase already pending,
		/// unlike Unity IAP, which reports those as failures.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			if (!PayPurchases)
			{
				Debug.Log("Stand-in store: purchase of " + product.definition.storeSpecificId + " declined (unpaid)");
				NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
				return;
			}
			purchaseCount++;
			string transactionId = "standin-" + purchaseCount;
			string purchase = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "orderId", transactionId },
				{ "productId", product.definition.storeSpecificId }
			});
			string payload = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "json", purchase },
				{ "signature", string.Empty }
			});
			product.receipt = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "Store", "StandInStore" },
				{ "TransactionID", transactionId },
				{ "Payload", payload }
			});
			Debug.Log("Stand-in store: purchase of " + product.definition.storeSpecificId + " paid");
			NextFrame(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
		}

		/// <summary>
		/// Only logs here, unlike Unity IAP, where confirming finishes the pending transaction with
		/// the store.
		/// </summary>
		public void ConfirmPendingPurchase(Product product)
		{
			Debug.Log("Stand-in store: purchase of " + product.definition.storeSpecificId + " confirmed");
		}

		internal void NextFrame(Action action)
		{
			Action once = null;
			once = () =>
			{
				EngineLoop.OnBeforeFrameEvent -= once;
				action();
			};
			EngineLoop.OnBeforeFrameEvent += once;
		}
	}
}
