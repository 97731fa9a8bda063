/*
 * Game result for a tile object advancing to a tile. Both are resolved by id in the constructor:
 * the object from tileObjectId and the tile from targetId.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TileObjectAdvancedResult")]
    public class TileObjectAdvanced : GameResult, ITileObjectResult, IBuildingResult, ITileResult, IUnitResult, IHeroResult
    {
        private TileObject tileObject;
        private Tile tile;

        public TileObjectAdvanced(string tileObjectId, string targetId)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
            tile = ClientModel<Tile>.FromId(targetId);
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        /// <summary>
        /// Unit, Hero and Building view the moved object through as and are null when it is of
        /// another type. Tile is the tile named by targetId.
        /// </summary>
        public Unit Unit
        {
            get { return tileObject as Unit; }
        }

        public Hero Hero
        {
            get { return tileObject as Hero; }
        }

        public Building Building
        {
            get { return tileObject as Building; }
        }

        public Tile Tile
        {
            get { return tile; }
        }
    }
}
