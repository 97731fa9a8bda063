/*
 * Animates a building ability that heals every affected tile at once. It finishes at once when the
 * list of affected tiles is empty. Otherwise it plays the building animation and waits
 * animationToEffectTime. It then spawns a heal effect on each affected tile and waits
 * effectToPopupTime once, not once per tile. Next it shows a heal popup on each tile, and last it
 * releases the queue.
 */
using System;
using System.Collections;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Routines;
using UnityEngine;
namespace Pelsara.Mirage.Client.Tasks {
    public class SatyrBuildingAbilityEffectListener : GenericEffectListener {
        [SerializeField]
        private float animationToEffectTime = 1f;
        [SerializeField]
        private float effectToPopupTime = 0.3f;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }
        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished) {
            if (gameResult.AffectedTiles.Length <= 0) {
                onFinished();
                return;
            }
            Routine.Start(ShowAbility(gameResult, onFinished));
        }
        private IEnumerator ShowAbility(Results.GenericAbilityEffectResult gameResult, Action onFinished) {
            TriggerBuildingAbilityAnimation(gameResult.SourceTile);
            yield return new WaitForSeconds(animationToEffectTime);
            yield return ShowAffected(gameResult);
            onFinished();
        }
        private IEnumerator ShowAffected(Results.GenericAbilityEffectResult gameResult) {
            // Positions are cached so the popups land on the same spots as the effects. With three
            // tiles there are three effects, one shared wait, and then three popups.
            var targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            for ( var i = 0; i < gameResult.AffectedTiles.Length; i++ ) {
                targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                SpawnEffectAtPosition(targetPositions[i], Pooling.VisualEffectsPoolType.HealEffectAffected, 0.1f, 0f, 1f, false, default(Vector3));
            }
            yield return new WaitForSeconds(effectToPopupTime);
            for ( var i = 0; i < gameResult.AffectedTiles.Length; i++ ) {
                // AffectedTileData is indexed in step with AffectedTiles, so popup i shows the
                // amount for tile i.
                ShowIconPopup(Pooling.EffectIconPoolType.Heal, targetPositions[i], gameResult.AffectedTileData[i].amount);
            }
        }
    }
}
