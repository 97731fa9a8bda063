/*
 * Marks that a game resumed; the result carries no data.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("GameResumedResult")]
    public class GameResumed : GameResult
    {
        public GameResumed()
        {
        }
    }
}
