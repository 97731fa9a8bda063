/*
 * Plays the blade storm ability. It spawns the storm effect at the world origin, waits
 * effectToPopupTime, and then shows a damage popup for each affected tile. When at least one tile
 * was hit, it waits a further short pause before calling onFinished. There is no early exit, so
 * the effect plays even when nothing is hit.
 */
using System;
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class BladestormEffectListener : GenericEffectListener
    {
        [SerializeField]
        private float effectToPopupTime = 1f;
        
        [SerializeField]
        private float popupToFinishTime = 0.1f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // The effect is placed at the world origin rather than at a tile.
            SpawnEffectAtPosition(Vector3.zero, VisualEffectsPoolType.BladeStorm, 0.1f, 0f, 1f);

            yield return new WaitForSeconds(effectToPopupTime);

            for (var i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Tile tile = gameResult.AffectedTiles[i];
                Vector3 targetPosition = visualsService.Reference.GetTileVisuals(tile).transform.position;
                // For a tile holding a base, the popup goes to the controlling player's base
                // position from the ability service instead of the tile itself.
                if (tile.Base != null)
                {
                    targetPosition = abilityService.Reference.GetPlayerBasePosition(tile.Base.Controller.GetPlayerType());
                }

                ShowIconPopup(EffectIconPoolType.Damage, targetPosition,
                    gameResult.AffectedTileData[i].amount);
            }

            // With no affected tiles there are no popups to watch, so the trailing wait is
            // skipped.
            if (gameResult.AffectedTiles.Length > 0)
            {
                yield return new WaitForSeconds(popupToFinishTime);
            }
            
            onFinished();
        }
    }
}
