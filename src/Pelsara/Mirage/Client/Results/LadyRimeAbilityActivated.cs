/*
 * Game result for this ability. It carries a tile object resolved by id and an amount stored
 * exactly as passed in.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("LadyRimeAbilityActivatedResult")]
    public class LadyRimeAbilityActivated : GameResult, IAbilityEffectResult
    {
        private TileObject tileObject;
		private int amount;

        public LadyRimeAbilityActivated(string tileObjectId, int amount)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
			this.amount = amount;
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        /// <summary>
        /// Only a Hero view is offered here; it is null when the tile object is not a Hero.
        /// </summary>
        public Hero Hero
        {
            get { return tileObject as Hero; }
        }

		public int Amount
		{
			get { return amount; }
		}
    }
}
