/*
 * Plays a peace ability. A main effect sits on the AffectedTile for the whole sequence, and freeze
 * effects go on affected tiles whose object another player controls. Heal effects then appear on
 * every affected tile, followed by heal popups only for tiles the result's player controls. The
 * finish callback runs before the popups, so the caller is released while the popups still show.
 */
using Pelsara.Mirage.Client.Results;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Tasks
{
    public class MomentsPeaceEffectListener : GenericEffectListener
    {
        [SerializeField] float effectToFreezeTime = 1f;
        [SerializeField] float healToPopupTime = 1f;
        [SerializeField] float popupToFinishTime = 1f;
        [SerializeField] float finishFreezeTime = 1f;
        public override bool ShowTrigger {
            get { return true; }
        }

        public override void OnResultActivated (GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            Routine.Start (ShowEffect (gameResult, onFinished));
        }

        IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            // The iterator is advanced as soon as the routine starts, before any visuals appear.
            gameResult.AbilityIterator++;
            var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            
            // The main effect lives for the sum of all four timings, which is 4 s with defaults.
            var duration = effectToFreezeTime + healToPopupTime + popupToFinishTime + finishFreezeTime;
            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.MomentsPeaceAffected, 0.1f, 0f, duration);

            yield return new WaitForSeconds(effectToFreezeTime);
            
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Tile tile = gameResult.AffectedTiles[i];
                // The player's own objects are skipped, so only tiles with other controllers are
                // frozen.
                if(tile.TileObject.Controller == gameResult.Player)
                {
                    continue;
                }
                SpawnEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.FreezeEffect, 0.1f, 0f, 1f);
            }

            // The wait after freezing uses finishFreezeTime; effectToFreezeTime was the wait
            // before it.
            yield return new WaitForSeconds(finishFreezeTime);
            
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // Every tile gets a heal effect, including the frozen ones, and each lives for
                // healToPopupTime.
                duration = healToPopupTime;
                SpawnEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.HealEffectAffected, 0.1f, 0f, duration);
            }

            yield return new WaitForSeconds(healToPopupTime);

            // From here on, the popup loop and the last wait run after the caller has already been
            // told to continue.
            onFinished();

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Tile tile = gameResult.AffectedTiles[i];
                var amount = gameResult.AffectedTileData[i].amount;
                // Only tiles the result's player controls get a popup, and the amount comes from
                // the same index in AffectedTileData.
                if(tile.TileObject.Controller != gameResult.Player)
                {
                    continue;
                }
                
                Vector3 position = visualsService.Reference.GetTileVisuals(tile).transform.position;
                ShowIconPopup(EffectIconPoolType.Heal, position , amount);
            }

            yield return new WaitForSeconds(popupToFinishTime);
        }
    }
}
