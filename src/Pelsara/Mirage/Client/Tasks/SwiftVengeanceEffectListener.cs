/*
 * Animates a strike that runs from the enemy player's base line to one target tile. It places a
 * stretched effect between a crack point and the target. If the base takes damage, it adds a
 * base-damage effect and a delayed popup. After further delays it plays a hit effect and releases
 * the queue, and it spawns the destroy effect only after that. Every timing is set in the
 * inspector.
 */
using System.Collections;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Pooling;
using UnityEngine;
namespace Pelsara.Mirage.Client.Tasks {
    public class SwiftVengeanceEffectListener : GenericEffectListener {
        [SerializeField]
        private float effectToBaseDamageTime = 1f;
        [SerializeField]
        private float baseDamageToPopupTime = 1f;
        [SerializeField]
        private float baseDamageToHitTime = 1f;
        [SerializeField]
        private float hitToDestroyTime = 1f;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }
        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        private IEnumerator ShowEffect(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            // The damage amount is read before AbilityIterator is advanced, while AffectedTile is
            // read after it, so moving this line changes which values are read.
            var damageToBase = gameResult.AffectedTileDataAmount;
            gameResult.AbilityIterator++;
            var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            var playerType = gameResult.Player.GetPlayerType();
            var basePosition = abilityService.Reference.GetPlayerBasePosition(playerType);
            // The crack point takes x from the target and z from the base; y stays 0.
            var crackPosition = new Vector3();
            crackPosition.x = targetPosition.x;
            crackPosition.z = basePosition.z;
            var direction = targetPosition - crackPosition;
            // Moves the crack one unit toward the target. With target (3, 0, 5) and base z of -2,
            // the crack goes from (3, 0, -2) to (3, 0, -1).
            crackPosition += direction.normalized;
            var poolEffect = SimplePool.SpawnType(Pooling.VisualEffectsPoolType.SwiftVengeanceBase, crackPosition, Quaternion.identity);
            // LookAt turns the effect's local z axis toward the target. Setting scale.z to the
            // distance stretches it to reach the target, 6 units in the example above.
            poolEffect.transform.LookAt(targetPosition);
            var effectRoutine = Routine.Start(poolEffect.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine());
            var effectTransform = poolEffect.GetComponent<Transform>();
            var scale = effectTransform.localScale;
            scale.z = Vector3.Distance(crackPosition, targetPosition);
            effectTransform.localScale = scale;
            yield return new WaitForSeconds(effectToBaseDamageTime);
            if ( damageToBase > 0 ) {
                SpawnEffectAtPosition(crackPosition, Pooling.VisualEffectsPoolType.SwiftVengeanceBaseDamage, 0.1f, 0f, 1f, true, targetPosition);
                // The popup is scheduled by callback and not yielded, so the sequence keeps
                // running while the popup delay counts down.
                Routine.WaitForSeconds(baseDamageToPopupTime, () => {
                    ShowIconPopup(Pooling.EffectIconPoolType.Damage, basePosition, damageToBase);
                });
            }
            yield return new WaitForSeconds(baseDamageToHitTime);
            var lookAtDirection = targetPosition - crackPosition;
            var lookAtPosition = crackPosition + lookAtDirection.normalized;
            SpawnEffectAtPosition(targetPosition, Pooling.VisualEffectsPoolType.SwiftVengeanceHit, 0.1f, 0f, 1f, true, lookAtPosition);
            yield return new WaitForSeconds(hitToDestroyTime);
            // The queue is released before the destroy effect is spawned, so the next result can
            // start while that effect plays.
            onFinished();
            SpawnEffectAtPosition(targetPosition, Pooling.VisualEffectsPoolType.SwiftVengeanceDestroy, 0.1f, 0f, 1f, false, default(Vector3));
        }
    }
}
