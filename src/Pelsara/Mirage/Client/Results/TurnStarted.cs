/*
 * Game result for the start of a player's turn. It holds only that player, resolved from its id in
 * the constructor.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TurnStartedResult")]
    public class TurnStarted : GameResult, IPlayerResult
    {
        private Player player;

        public TurnStarted(string playerId)
        {
            player = ClientModel<Player>.FromId(playerId);
        }

        public Player Player
        {
            get { return player; }
        }
    }
}
