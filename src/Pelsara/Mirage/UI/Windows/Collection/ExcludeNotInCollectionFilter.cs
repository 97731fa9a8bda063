/*
 * Filter whose Remove returns true for any card template whose id the card collection manager does
 * not contain.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public sealed class ExcludeNotInCollectionFilter : Filter
	{
		private ServiceReference<ICardCollectionManager> cardCollectionManager;

		public override bool Remove(CardTemplate cardTemplate)
		{
			return !cardCollectionManager.Reference.Contains(cardTemplate.Id);
		}
	}
}
