/*
 * Game result for the end of a game. It holds the winning player, resolved from its id in the
 * constructor.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("GameEndedResult")]
    public class GameEnded : GameResult
    {
		private Player winningPlayer;

        public GameEnded(string winningPlayerId)
        {
			winningPlayer = ClientModel<Player>.FromId(winningPlayerId);
        }

		public Player WinningPlayer
		{
			get { return winningPlayer; }
		}
    }
}
