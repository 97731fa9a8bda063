/*
 * Result carrying the new strength of a tile object, which is resolved by id when built. It offers
 * unit, hero and building views, each a cast of the same object.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("TileObjectStrengthChangedResult")]
    public class TileObjectStrengthChanged : GameResult, ITileObjectResult, IBuildingResult, IUnitResult, IHeroResult
    {
        private TileObject tileObject;
        private int strength;

        public TileObjectStrengthChanged(string tileObjectId, int strength)
        {
            tileObject = ClientModel<TileObject>.FromId(tileObjectId);
            this.strength = strength;
        }

        public TileObject TileObject
        {
            get { return tileObject; }
        }

        public Unit Unit
        {
            // A cast yields null for another kind, so Unit is null when a building's strength
            // changes.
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

        public int Strength
        {
            get { return strength; }
        }
    }
}
