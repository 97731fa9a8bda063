using System;
using System.Collections;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    /// <summary>
    /// Ability trigger = Damage
    /// Animation = Area appears on the tile around the source tile and affects effects affected tiles effects. Duration is set as a fixed delay time.
    /// Amount = The Affected amount is shown as a popup on the affected tiles
    /// </summary>
    public class GenericAreaDamageListener : GenericEffectListener
    {
        // Variables
        [SerializeField] private float areaToAffectedTime = 0.5f;
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float popUpToFinishTime = 0.2f;



        // Properties
        public override bool ShowTrigger => true;



        // Public methods
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles the task finishes at once and no area is spawned.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }
			Routine.Start(ShowEffect(gameResult, onFinished));
		}



        // Private methods
        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
			SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericDamageArea);
            yield return new WaitForSeconds(areaToAffectedTime);

            // Positions are cached so each popup sits where its tile's effect spawned.
            var targetPositions = new Vector3[gameResult.AffectedTiles.Length];
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				SpawnEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.GenericDamageAffected);
			}

			yield return new WaitForSeconds(effectToPopupTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
				// AffectedTileData is indexed alongside AffectedTiles and must be at least as
				// long.
				var amount = gameResult.AffectedTileData[i].amount;
				ShowIconPopup(EffectIconPoolType.Damage, targetPositions[i], amount);
            }

            // With the defaults the sequence takes 0.5 + 0.3 + 0.2 = 1.0 second.
            yield return new WaitForSeconds(popUpToFinishTime);
			
			onFinished();
        }
    }
}
