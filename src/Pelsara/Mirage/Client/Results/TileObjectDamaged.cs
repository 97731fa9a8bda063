/*
 * Game result for damage to a tile object. The object is resolved by id, and the amount is stored
 * exactly as passed in.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TileObjectDamagedResult")]
    public class TileObjectDamaged : GameResult, IBuildingResult, ITileObjectResult, IUnitResult
    {
        private TileObject tileObject;
        private int amount;

        public TileObjectDamaged(string tileObjectId, int amount)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
            this.amount = amount;
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        /// <summary>
        /// Unit and Building are as-casts of the damaged object and are null for other types.
        /// Unlike several neighbouring results, no Hero view exists here.
        /// </summary>
        public Unit Unit
        {
            get { return tileObject as Unit; }
        }

        public Building Building
        {
            get { return tileObject as Building; }
        }

        public int Amount
        {
            get { return amount; }
        }
    }
}
