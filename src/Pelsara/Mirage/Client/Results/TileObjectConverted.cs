/*
 * Game result for a tile object changing controller. The object and the new controlling player are
 * both resolved by id in the constructor.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TileObjectConvertedResult")]
    public class TileObjectConverted : GameResult, ITileObjectResult, IBuildingResult, ITileResult, IUnitResult, IHeroResult
    {
        private TileObject tileObject;
        private Player newController;

        public TileObjectConverted(string tileObjectId, string newControllerId)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
			newController = ClientModel<Player>.FromId(newControllerId);
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        /// <summary>
        /// Unit, Hero and Building are typed views of the converted object, made with as. Each is
        /// null when the object is not of that type.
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
            // No tile id is passed in. The tile is read from the object's LastTile on every
            // access, so it reflects that property at read time, not at construction.
            get { return tileObject.LastTile; }
        }
        
        public Player NewController
        {
            get { return newController; }
        }
    }
}
