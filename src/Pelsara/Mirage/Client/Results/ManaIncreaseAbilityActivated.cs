/*
 * Game result carrying a tile object, resolved by id, and the amount as passed in. Note that the
 * attribute string is IncreaseManaAbilityActivatedResult, not the class name.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("IncreaseManaAbilityActivatedResult")]
    public class ManaIncreaseAbilityActivated : GameResult, IAbilityEffectResult
    {
        private TileObject tileObject;
		private int amount;

        public ManaIncreaseAbilityActivated(string tileObjectId, int amount)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
			this.amount = amount;
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        /// <summary>
        /// Unit, Hero and Building are typed views of the one tile object, made with as. Each is
        /// null when the object is of a different type.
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

		public int Amount
		{
			get { return amount; }
		}
    }
}
