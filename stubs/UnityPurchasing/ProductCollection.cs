// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductCollection): the store's products by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		private readonly List<Product> products;

		internal ProductCollection(List<Product> products)
		{
			this.products = products;
		}

		public Product WithID(string id)
		{
			return products.Find(product => product.definition.id == id);
		}
	}
}
