/*
 * Game result for a cleave ability. It holds only the target tile, which is resolved from its id
 * once when the result is built.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("CleaveAbilityActivatedResult")]
    public class CleaveAbilityActivated : GameResult, IAbilityEffectResult
    {
        private Tile targetTile;

        public CleaveAbilityActivated(string targetTileId)
        {
            targetTile = ClientModel<Tile>.FromId(targetTileId);
        }

        public Tile TargetTile
        {
            get { return targetTile; }
        }
    }
}
