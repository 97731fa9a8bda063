/*
 * Game result for a tile object becoming frozen. The object is resolved once by id in the
 * constructor, and Unit and Hero cast it with as, returning null when it is of another type.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TileObjectFrozeResult")]
    public class TileObjectFroze : GameResult, ITileObjectResult, IUnitResult, IHeroResult
    {
        private TileObject tileObject;

        public TileObjectFroze(string tileObjectId)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        public Unit Unit
        {
            get { return tileObject as Unit; }
        }

        public Hero Hero
        {
            get { return tileObject as Hero; }
        }
    }
}
