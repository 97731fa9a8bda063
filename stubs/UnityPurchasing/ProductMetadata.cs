// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductMetadata): the stand-in store knows no prices.
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		public string localizedPriceString
		{
			get { return "n/a"; }
		}
	}
}
