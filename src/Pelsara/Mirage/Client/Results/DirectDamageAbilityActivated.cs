/*
 * Game result for a direct-damage ability that names a target tile object and a player, both
 * resolved by id in the constructor.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("DirectDamageAbilityActivatedResult")]
    public class DirectDamageAbilityActivated : GameResult, IAbilityEffectResult
    {
        private TileObject tileObject;
        private Player player;

        public DirectDamageAbilityActivated(string playerId, string tileObjectId)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
            player = ClientModel<Player>.FromId(playerId);
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        /// <summary>
        /// Unit, Hero and Building are typed views of the one tile object, made with as. Each
        /// returns null when the object is not of that type.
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

        public Player Player
        {
            get { return player; }
        }
    }
}
