/*
 * Game result for a card played onto a tile. The card and the target tile are each resolved by id
 * once, in the constructor. Player and Owner both return the card's owner, so the result can stand
 * as a card result and as a player result.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("CardPlayedResult")]
    public class CardPlayed : GameResult, ICardResult, IPlayerResult
    {
        private Card card;
        private Tile target;

        public CardPlayed(string cardId, string tileId)
        {
            card = ClientModel<Card>.FromId(cardId);
            target = ClientModel<Tile>.FromId(tileId);
        }

        public Card Card
        {
            get { return card; }
        }

        public Player Player
        {
            get { return card.Owner; }
        }

        public Player Owner
        {
            get { return card.Owner; }
        }

        public Tile Target
        {
            get { return target; }
        }
    }
}
