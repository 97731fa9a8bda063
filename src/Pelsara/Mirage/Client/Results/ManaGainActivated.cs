/*
 * Game result for a mana gain plus the amount as given. The source may be any client model,
 * because it is resolved with the untyped ClientModel.FromId rather than a typed lookup.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("GainManaAbilityActivatedResult")]
    public class ManaGainActivated : GameResult, IAbilityEffectResult
    {
        private ClientModel clientModel;
		private int amount;

        public ManaGainActivated(string sourceId, int amount)
        {
            clientModel = ClientModel.FromId(sourceId);
			this.amount = amount;
        }

        /// <summary>
        /// TileObject, Card, Unit, Hero and Building each cast the same source with as. Each
        /// returns null when the source is not of that type, so several views can be null at once.
        /// </summary>
        public TileObject TileObject
        {
            get { return clientModel as TileObject; }
        }

		public Card Card
		{
            get { return clientModel as Card; }
		}

        public Unit Unit
        {
            get { return clientModel as Unit; }
        }

        public Hero Hero
        {
            get { return clientModel as Hero; }
        }

        public Building Building
        {
            get { return clientModel as Building; }
        }

		public int Amount
		{
			get { return amount; }
		}
    }
}
