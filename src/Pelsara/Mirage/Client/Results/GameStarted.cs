/*
 * Marks that a game started; the result carries no data beyond its type.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
	[GameResultTypeForSerializedType("GameStartedResult")]
    public class GameStarted : GameResult
    {
        public GameStarted()
        {
        }
    }
}
