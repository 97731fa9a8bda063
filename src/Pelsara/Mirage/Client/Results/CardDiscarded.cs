/*
 * Game result for a discard. The card is resolved once by id in the constructor. Owner and Player
 * both report that card's owner, so the result can act as both a card result and a player result.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("CardDiscardedResult")]
    public class CardDiscarded : GameResult, ICardResult, IPlayerResult
    {
        private Card card;

        public CardDiscarded(string playerId, string cardId)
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

        public Player Player
        {
            get { return card.Owner; }
        }
    }
}
