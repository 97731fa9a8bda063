// Stand-in for Unity IAP (UnityEngine.Purchasing.Product): a product of the stand-in store, with the receipt of its last paid purchase.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata();
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase
		{
			get { return true; }
		}

		public string receipt { get; internal set; }
	}
}
