/*
 * Filters card templates: Remove returns true for a template to drop, and ExcludeDeckFilter drops
 * every card whose id is in the given deck.
 */
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public abstract class Filter
	{
		public abstract bool Remove(CardTemplate cardTemplate);
	}

	public sealed class ExcludeDeckFilter : Filter
	{
		private DeckTemplate deck;

		public ExcludeDeckFilter(DeckTemplate deck)
		{
			this.deck = deck;
		}

		public override bool Remove(CardTemplate cardTemplate)
		{
			return deck.CardIds.Contains(cardTemplate.Id);
		}
	}
}
