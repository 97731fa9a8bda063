/*
 * Game result for a heal ability. It holds one source tile object and an array of target tile
 * objects, all resolved by id in the constructor.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("HealAbilityActivatedResult")]
    public class HealAbilityActivated : GameResult, IAbilityEffectResult
    {
        private TileObject sourceTileObject;
        private TileObject[] targetTileObjects;

		public HealAbilityActivated(string sourceTileObjectId, string[] targetTileObjectIds)
        {
            sourceTileObject = ClientModel<TileObject>.FromId(sourceTileObjectId);
            // Targets keep the order of the id array. An empty array gives no targets, and a null
            // array throws when Length is read.
            targetTileObjects = new TileObject[targetTileObjectIds.Length];
			for (int i = 0; i < targetTileObjectIds.Length; i++)
			{
                targetTileObjects[i] = ClientModel<TileObject>.FromId(targetTileObjectIds[i]);
			}
		}

        public TileObject SourceTileObject
        {
            get { return sourceTileObject; }
        }

        /// <summary>
        /// Unit, Hero and Building cast only the source, never the targets, using as. Each is null
        /// when the source is not of that type.
        /// </summary>
        public Unit Unit
        {
            get { return sourceTileObject as Unit; }
        }

        public Hero Hero
        {
            get { return sourceTileObject as Hero; }
        }

        public Building Building
        {
            get { return sourceTileObject as Building; }
        }
        
        public TileObject[] TargetTileObjects
        {
            get { return targetTileObjects; }
        }
    }
}
