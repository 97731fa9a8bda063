/*
 * Animates a building ability that shoots one bolt from the source tile to one affected tile. It
 * finishes at once when there is no affected tile or no source tile. Otherwise it aims the
 * building, plays its animation, fires the bolt and waits for it. It then shows an impact effect
 * and, after a delay, a damage popup for AffectedTileDataAmount. Only after all of this does it
 * release the queue.
 */
using System;
using System.Collections;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Graphics;
using UnityEngine;
namespace Pelsara.Mirage.Client.Tasks {
    public class RodentBuildingAbilityEffectListener : GenericEffectListener {
        [SerializeField]
        private float startHeightOffset;
        [SerializeField]
        private float endHeightOffset;
        [SerializeField]
        private float animationToBoltTime = 0.8f;
        [SerializeField]
        private float boltDuration = 1f;
        [SerializeField]
        private float effectToPopupTime = 0.3f;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }
        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished) {
            if (gameResult.AffectedTiles.Length <= 0 || gameResult.SourceTile == null) {
                onFinished();
                return;
            }
            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        private IEnumerator ShowEffect(Results.GenericAbilityEffectResult gameResult, Action onFinished) {
            // The bolt starts at the source tile, raised by startHeightOffset.
            Vector3 startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            startPosition.y += startHeightOffset;
            Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            targetPosition.y += endHeightOffset;
            // When the affected tile has a Base, the target comes from GetPlayerPositionFromTile
            // instead, and endHeightOffset is dropped.
            if (gameResult.AffectedTile.Base != null) {
                targetPosition = GetPlayerPositionFromTile(gameResult.AffectedTile);
            }
            // The building finishes turning toward the target before the animation starts.
            yield return RotateBuildingAimingPart(gameResult.SourceTile, targetPosition);
            TriggerBuildingAbilityAnimation(gameResult.SourceTile);
            yield return new WaitForSeconds(animationToBoltTime);
            float boltDuration = this.boltDuration;
            yield return FireBolt(startPosition, targetPosition, Pooling.VisualEffectsPoolType.RodentBuildingBolt, 0.5f, 0.1f, 0f, boltDuration, 2f, false, false, false, 1f, 0.5f);
            // The aim is reset only after the bolt has landed, so the building points at the
            // target for the whole flight.
            ResetBuildingAimingPart(gameResult.SourceTile);
            SpawnEffectAtPosition(targetPosition, Pooling.VisualEffectsPoolType.RodentBuildingAffected, 0.1f, 0f, 1f, false, default(Vector3));
            yield return new WaitForSeconds(effectToPopupTime);
            ShowIconPopup(Pooling.EffectIconPoolType.Damage, targetPosition, gameResult.AffectedTileDataAmount);
            onFinished();
        }
    }
}
