/*
 * Game result for a created card. The constructor takes a player, template, card id and level.
 * Card returns the held card field, and Owner reads that card's Owner.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("CardCreatedResult")]
    public class CardCreated : GameResult, ICardResult
    {
        private Card card;

        public CardCreated(string playerId, string templateId, string cardId, int level)
        {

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
