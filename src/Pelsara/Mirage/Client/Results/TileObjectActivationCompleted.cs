/*
 * Game result for a tile object completing its activation, resolved once by id. Unit and Hero cast
 * it with as and are null for other types. Note that its attribute string lacks the Result suffix
 * that the other attribute strings here carry.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TileObjectActivationCompleted")]
    public class TileObjectActivationCompleted : GameResult, IHeroResult, ITileObjectResult, IUnitResult
    {
        private TileObject tileObject;

        public TileObjectActivationCompleted(string tileObjectId)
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
