/*
 * Game result for an attack between two tile objects, both resolved by id. TileObject, Unit and
 * Hero all describe the attacker; the defender is only reachable through Defender.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TileObjectAttackedResult")]
    public class TileObjectAttacked : GameResult, ITileObjectResult, IUnitResult, IHeroResult
    {
        private TileObject attacker;
		private TileObject defender;

        public TileObjectAttacked(string attackerId, string defenderId)
        {
            attacker = ClientModel<TileObject>.FromId(attackerId);
			defender = ClientModel<TileObject>.FromId(defenderId);
        }

        public TileObject TileObject
        {
            get { return attacker; }
        }

        public Unit Unit
        {
            // Null when the attacker is not a Unit. There is no Building view of the attacker.
            get { return attacker as Unit; }
        }

        public Hero Hero
        {
            get { return attacker as Hero; }
        }

        public TileObject Defender
        {
            get { return defender; }
        }
    }
}
