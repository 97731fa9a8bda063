/*
 * Serializable dropdown option that carries the CardElement to sort by.
 */
using System;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	[Serializable]
	public class SortingOption : CollectionOption
	{
		public CardElement sortBy;
	}
}
