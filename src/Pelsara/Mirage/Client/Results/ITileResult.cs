/*
 * Lets a result expose the board tile it concerns.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    public interface ITileResult
    {
        Tile Tile { get; }
    }
}
