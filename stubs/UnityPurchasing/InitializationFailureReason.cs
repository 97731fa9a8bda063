// Stand-in for Unity IAP (UnityEngine.Purchasing.InitializationFailureReason); the stand-in store never fails to start.
namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		/// <summary>
		/// Unity IAP also has NoProductsAvailable and AppNotKnown; this stub has only this one.
		/// </summary>
		PurchasingUnavailable
	}
}
