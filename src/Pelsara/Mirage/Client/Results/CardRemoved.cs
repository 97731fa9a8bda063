/*
 * Game result for a removed card. The card is resolved by id in the constructor, and Owner is read
 * from it on each access.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("CardRemovedResult")]
    public class CardRemoved : GameResult, ICardResult
    {
		private Card card;

		public CardRemoved(string cardId)
		{
			card = ClientModel<Card>.FromId(cardId);
		}

		public Card Card
		{
			get { return card; }
		}

		public Player Owner
		{
			get { return card.Owner; }
		}
    }
}
