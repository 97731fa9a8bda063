// Stand-in for Unity IAP (UnityEngine.Purchasing.PurchaseFailureReason).
namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Reasons OnPurchaseFailed can give for a failed purchase.
	/// </summary>
	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		Unknown
	}
}
