/*
 * Contract for a purchasable product: id, title, description, rewards, a limited flag with
 * expiration, store product type and shop category, plus Initialize, Update from another product
 * and a promise-returning Purchase.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Rewards;
using Promises;
using UnityEngine.Purchasing;

namespace Pelsara.Mirage.IAP
{
	public interface IProduct
	{
		string ProductId { get; }
		string Title { get; }
		string Description { get; }
		List<Reward> Rewards { get; }
		bool Limited { get; }
		DateTime Expiration { get; }
		ProductType ProductType { get; }
		ShopCategory Category { get; }

		void Initialize();
		void Update(IProduct product);
		IPromise Purchase();
	}
}
