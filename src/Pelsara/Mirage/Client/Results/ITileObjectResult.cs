/*
 * Lets a result expose the tile object it concerns.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    public interface ITileObjectResult
    {
        TileObject TileObject { get; }
    }
}
