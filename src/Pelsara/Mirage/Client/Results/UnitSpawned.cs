/*
 * Result of a unit appearing on a tile. Unlike the push and strength results, it builds a new Unit
 * model from the template id, level and owner instead of looking one up.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("UnitSpawnedResult")]
    public class UnitSpawned : GameResult, IUnitResult, ITileObjectResult, ITileResult
    {
        private Unit unit;
        private Tile tile;

        public UnitSpawned(string unitId, string templateId, int level, string playerId, string tileId)
        {
            tile = ClientModel<Tile>.FromId(tileId);
            // The owner is resolved from the player id, and the unit starts with
            // StatusEffect.None.
            unit = new Unit(unitId, templateId, level, ClientModel<Player>.FromId(playerId), null, -1, StatusEffect.None);
        }

        public Unit Unit
        {
            get { return unit; }
        }

        public TileObject TileObject
        {
            get { return unit; }
        }

        public Tile Tile
        {
            get { return tile; }
        }
    }
}
