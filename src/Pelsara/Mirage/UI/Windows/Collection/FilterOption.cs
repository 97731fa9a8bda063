/*
 * Serializable dropdown option that carries a Kingdom value to filter by.
 */
using System;
using Pelsara.Mirage.Configs.Decks;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	[Serializable]
	public class FilterOption : CollectionOption
	{
		public Kingdom filter;
	}
}
