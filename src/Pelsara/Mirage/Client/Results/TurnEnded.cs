/*
 * Game result for the end of a player's turn. It holds only that player, resolved from its id in
 * the constructor.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TurnEndedResult")]
    public class TurnEnded : GameResult, IPlayerResult
    {
        private Player player;

        public TurnEnded(string playerId)
        {
            player = ClientModel<Player>.FromId(playerId);
        }

        public Player Player
        {
            get { return player; }
        }
    }
}
