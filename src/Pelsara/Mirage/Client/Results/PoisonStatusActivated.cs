/*
 * Resolves a tile object from its id and pairs it with an integer amount, then exposes that object
 * as a tile object, a unit or a hero.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
	[GameResultTypeForSerializedType("PoisonStatusActivatedResult")]
	public class PoisonStatusActivated : GameResult, IHeroResult, ITileObjectResult, IUnitResult
    {
        TileObject tileObject;
        int amount;

        public PoisonStatusActivated(string tileObjectId, int amount)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
            this.amount = amount;
        }

        public TileObject TileObject => tileObject;

        /// <summary>
        /// Unit and Hero use as-casts, so each is null when the object has another runtime type or
        /// could not be resolved.
        /// </summary>
        public Unit Unit => tileObject as Unit;

        public Hero Hero => tileObject as Hero;

        public int Amount => amount;
    }
}
