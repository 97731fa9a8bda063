/*
 * Shop sections a product can fall under, read through IProduct.Category.
 */
namespace Pelsara.Mirage.IAP
{
	public enum ShopCategory
	{
		Main,
		Packs,
		SoftCurrency,
		HardCurrency
	}
}
