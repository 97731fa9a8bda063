// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing): starts the stand-in store, which reports ready on the next frame.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.products);
			store.NextFrame(() => listener.OnInitialized(store, store));
		}
	}
}
