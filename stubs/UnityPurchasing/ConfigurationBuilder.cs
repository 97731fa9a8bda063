// Stand-in for Unity IAP (UnityEngine.Purchasing.ConfigurationBuilder): collects the products to sell.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The product type is dropped here, unlike Unity IAP, whose definition keeps it.
			products.Add(new ProductDefinition(id, id));
			return this;
		}
	}
}
