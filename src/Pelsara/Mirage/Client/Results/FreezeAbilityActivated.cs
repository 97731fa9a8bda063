/*
 * Game result for a freeze ability. It holds a target tile plus the affected tiles, each resolved
 * from its id when the result is built.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("FreezeAbilityActivatedResult")]
    public class FreezeAbilityActivated : GameResult, IAbilityEffectResult
    {
        private Tile targetTile;
        private Tile[] affectedTiles;

        public FreezeAbilityActivated(string targetTileId, string[] affectedTileIds)
        {
            targetTile = ClientModel<Tile>.FromId(targetTileId);
            // The tile array matches the id array index for index. An empty id array gives an
            // empty tile array, and a null one throws when Length is read.
            affectedTiles = new Tile[affectedTileIds.Length];
			for (int i = 0; i < affectedTileIds.Length; i++)
			{
                affectedTiles[i] = ClientModel<Tile>.FromId(affectedTileIds[i]);
			}
		}

        public Tile TargetTile
        {
            get { return targetTile; }
        }

        public Tile[] AffectedTiles
        {
            get { return affectedTiles; }
        }
    }
}
