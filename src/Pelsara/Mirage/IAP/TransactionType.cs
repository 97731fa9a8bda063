/*
 * Two transaction kinds: ShopTransaction, which has value 0, and StoreTransaction.
 */
namespace Pelsara.Mirage.IAP
{
	public enum TransactionType
	{
		ShopTransaction,
		StoreTransaction
	}
}
