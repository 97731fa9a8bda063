/*
 * Extension that lets code write tile.GetTileVisuals(), fetching the tile's visuals from the
 * VisualsManager service.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Graphics
{
    public static class TileExtensions
    {
        public static TileVisuals GetTileVisuals(this Tile tile)
        {
            return ServiceLocator.Instance.GetService<VisualsManager>().GetTileVisuals(tile);
        }
    }
}
