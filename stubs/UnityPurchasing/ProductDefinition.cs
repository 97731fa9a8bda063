// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductDefinition): a product's ids.
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
		}

		public string id { get; private set; }

		public string storeSpecificId { get; private set; }
	}
}
