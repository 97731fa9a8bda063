/*
 * Carries the Store, TransactionID and Payload fields read from Unity's receipt JSON and reshapes
 * them, plus a product id, into the object sent to the server for verification.
 */
using UnityEngine;

namespace Pelsara.Mirage.IAP
{
	public class UnityReceiptData
	{	
		public string Store;

		public string TransactionID;

		public string Payload;

		public UnityReceiptData (string store, string transactionID, string payload)
		{
			this.Store = store;
			this.TransactionID = transactionID;
			this.Payload = payload;
		}

		/// <summary>
		/// StoreService passes the lowercased shop product id here.
		/// </summary>
		public ReceiptData GetReceiptData (string productId)
		{
			return new ReceiptData(Store, TransactionID, Payload, productId);
		}
	}

	// Serialising this class into a string will give you the right
	// JSON for sending to the server.
	public class ReceiptData
	{
		public string store;
		
		public string transactionId;
		
		public string payload;
		
		public string productId;
		
		/// <summary>
		/// Fills store, transaction and payload with fixed literal values and keeps only the given
		/// product id.
		/// </summary>
		public ReceiptData(string productId)
		{
			this.store = "fake";
			this.transactionId = "Empty";
			this.payload = "{ \"this\" : \"is a fake receipt\" }";
			this.productId = productId;
		}

		public ReceiptData (string store, string transactionId, string payload, string productId)
		{
			this.store = store;
			this.transactionId = transactionId;
			this.payload = payload;
			this.productId = productId;
		}
	}
}
