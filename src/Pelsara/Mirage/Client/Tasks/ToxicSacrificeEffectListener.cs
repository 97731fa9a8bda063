/*
 * Animates a sacrifice in which one tile poisons several others. It spawns an effect on the
 * sacrificed tile, waits, and fires poison bolts from that tile to every target. A scheduled
 * callback spawns hit effects and status effects when the bolts arrive. After boltToPopupTime it
 * releases the queue, spawns a destroy effect on the source tile and shows a damage popup per
 * target. The bolt callback and the popup delay run separately.
 */
using System.Collections;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Routines;
using UnityEngine;
namespace Pelsara.Mirage.Client.Tasks {
    public class ToxicSacrificeEffectListener : GenericEffectListener {
        [SerializeField]
        private float effectDuration = 2f;
        [SerializeField]
        private float effectToBoltTime = 1f;
        [SerializeField]
        private float boltStartHeight = 1f;
        [SerializeField]
        private float boltDuration = 1f;
        [SerializeField]
        private float boltToPopupTime = 1f;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }
        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        private IEnumerator ShowEffect(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            // The source is read before AbilityIterator is advanced, and the targets after it.
            var sourcePosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            var duration = effectDuration;
            SpawnEffectAtPosition(sourcePosition, Pooling.VisualEffectsPoolType.ToxicSacrificeAffected, 0.1f, 0f, duration, false, default(Vector3));
            yield return new WaitForSeconds(effectToBoltTime);
            gameResult.AbilityIterator++;
            var targetPositions = GetTargetPositions(gameResult);
            duration = boltDuration;
            FireBolts(sourcePosition, targetPositions, Pooling.VisualEffectsPoolType.GenericPoisonBolt, boltStartHeight, 0.1f, 0f, duration, 2f, false, false, false, 1f, 0.5f);
            // Runs after boltDuration without holding up the coroutine, so with boltToPopupTime
            // shorter than boltDuration the popups appear before the hits.
            Routine.WaitForSeconds(boltDuration, () => {
                for ( var i = 0; i < gameResult.AffectedTiles.Length; i++ ) {
                    SpawnEffectAtPosition(targetPositions[i], Pooling.VisualEffectsPoolType.GenericPoisonAffected, 0.1f, 0f, 1f, false, default(Vector3));
                    var damage = gameResult.AffectedTileData[i].amount;
                    // A poison status is shown only on objects that survive: strength 5 with
                    // damage 2 leaves 3 and shows it, while strength 3 with damage 3 leaves 0 and
                    // skips it.
                    if (gameResult.AffectedTiles[i].TileObject.Strength - damage <= 0) {
                        continue;
                    }

                    SpawnStatusEffectAtTile(gameResult.AffectedTiles[i], Pooling.VisualEffectsPoolType.GenericPoisonStatusEffect, 0.1f, 0f);
                }
            });
            yield return new WaitForSeconds(boltToPopupTime);
            // The queue is released before the destroy effect and the popups, so they play on top
            // of the next result.
            onFinished();
            SpawnEffectAtPosition(sourcePosition, Pooling.VisualEffectsPoolType.GenericDestroyEffect, 0.1f, 0f, 1f, false, default(Vector3));
            for ( var i = 0; i < gameResult.AffectedTiles.Length; i++ ) {
                ShowIconPopup(Pooling.EffectIconPoolType.Damage, targetPositions[i], gameResult.AffectedTileData[i].amount);
            }
        }
    }
}
