/*
 * Game result for an on-combat trigger on a tile object, which is resolved once by id in the
 * constructor. Unit and Building are as-casts of that object and are null when it is of another
 * type; no Hero view is offered.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("OnCombatTriggeredResult")]
    public class OnCombatTriggeredResult : GameResult, IBuildingResult, ITileObjectResult, IUnitResult
    {
        private TileObject tileObject;

        public OnCombatTriggeredResult(string tileObjectId)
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

        public Building Building
        {
            get { return tileObject as Building; }
        }
    }
}
