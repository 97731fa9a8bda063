// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductType): the kinds the shop configuration names; the stand-in store sells all alike.
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}
}
