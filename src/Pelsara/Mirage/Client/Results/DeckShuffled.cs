/*
 * Game result for a player's deck being reset. The player is resolved by id and the deck size is
 * stored as passed; note that the attribute string is DeckResetResult, not the class name.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
	[GameResultTypeForSerializedType("DeckResetResult")]
    public class DeckShuffled : GameResult, IPlayerResult
    {
        private Player player;
		private int newDeckSize;

		public DeckShuffled(string playerId, int deckSize)
        {
            player = ClientModel<Player>.FromId(playerId);
			newDeckSize = deckSize;
        }

		public Player Player
		{
			get { return player; }
		}

		public int NewDeckSize
		{
			get { return newDeckSize; }
		}
    }
}
