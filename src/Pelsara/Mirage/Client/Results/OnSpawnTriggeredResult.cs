/*
 * Game result for an on-spawn trigger on a tile object, which is resolved once by id in the
 * constructor. Unit, Hero and Building are as-casts of that one object, and each is null when the
 * object is of another type, which matches the three typed result interfaces it implements.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("OnSpawnTriggeredResult")]
    public class OnSpawnTriggeredResult : GameResult, IBuildingResult, IHeroResult, ITileObjectResult, IUnitResult
    {
        private TileObject tileObject;

        public OnSpawnTriggeredResult(string tileObjectId)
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

        public Building Building
        {
            get { return tileObject as Building; }
        }
    }
}
