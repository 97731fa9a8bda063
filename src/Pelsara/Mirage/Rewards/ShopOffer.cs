/*
 * Shop offer data holding a single time stamp.
 */
using System;

namespace Pelsara.Mirage.Rewards
{
	public class ShopOffer
	{
		public DateTime timeStamp;
	}
}
