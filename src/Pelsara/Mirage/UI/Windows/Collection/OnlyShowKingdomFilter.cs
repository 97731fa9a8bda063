/*
 * Filter whose Remove returns true for every card template outside the kingdom passed to its
 * constructor.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public sealed class OnlyShowKingdomFilter : Filter
	{
		private Kingdom kingdom;

		public OnlyShowKingdomFilter(Kingdom kingdom)
		{
			this.kingdom = kingdom;
		}

		public override bool Remove(CardTemplate cardTemplate)
		{
			return cardTemplate.Kingdom != kingdom;
		}
	}
}
