/*
 * Game result for a building appearing on a tile. The constructor resolves the tile by id and
 * builds a new Building from the given id, template, level and owner. Both Building and TileObject
 * return that same object.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("BuildingSpawnedResult")]
    public class BuildingSpawned : GameResult, IBuildingResult, ITileObjectResult, ITileResult
    {
        private Building building;
        private Tile tile;

        public BuildingSpawned(string buildingId, string templateId, int level, string playerId, string tileId)
        {
            tile = ClientModel<Tile>.FromId(tileId);
            // The building is created here rather than looked up with FromId, and the remaining
            // arguments are fixed at null, -1 and StatusEffect.None.
            building = new Building(buildingId, templateId, level, ClientModel<Player>.FromId(playerId), null, -1, StatusEffect.None);
        }

        public Building Building
        {
            get { return building; }
        }

        public TileObject TileObject
        {
            get { return building; }
        }

        public Tile Tile
        {
            get { return tile; }
        }
    }
}
