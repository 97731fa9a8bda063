/*
 * Animates a building ability that shoots one bolt from the source tile at a player position taken
 * from the affected tile. It finishes at once when there is no affected tile or no source tile.
 * Otherwise it aims the building, plays the animation, waits, fires the bolt and waits for it. It
 * then resets the aim and shows an effect at the target. A damage popup follows after
 * effectToPopupTime, and then the queue is released.
 */
using System.Collections;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Graphics;
using UnityEngine;
namespace Pelsara.Mirage.Client.Tasks {
    public class UndeadBuildingAbilityEffectListener : GenericEffectListener {
        [SerializeField]
        private float startHeightOffset;
        [SerializeField]
        private float animationToBoltTime = 0.8f;
        [SerializeField]
        private float effectToPopupTime = 0.5f;
        [SerializeField]
        private float boltDuration = 0.5f;
        [SerializeField]
        private float boltHeight = 0.5f;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }
        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            if (gameResult.AffectedTiles.Length <= 0 || gameResult.SourceTile == null) {
                onFinished();
                return;
            }
            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        private IEnumerator ShowEffect(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            var startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            // The bolt's target comes from GetPlayerPositionFromTile for the affected tile, not
            // from the tile's own position.
            var basePosition = GetPlayerPositionFromTile(gameResult.AffectedTile);
            RotateBuildingAimingPart(gameResult.SourceTile, basePosition);
            TriggerBuildingAbilityAnimation(gameResult.SourceTile);
            yield return new WaitForSeconds(animationToBoltTime);
            var boltDuration = this.boltDuration;
            var boltHeight = this.boltHeight;
            // The bolt is yielded, so the aim is reset and the impact effect appears only after
            // the bolt lands.
            yield return FireBolt(startPosition, basePosition, Pooling.VisualEffectsPoolType.UndeadBuildingBolt, startHeightOffset, 0.1f, 0f, boltDuration, boltHeight, false, true, false, 1f, 0.5f);
            ResetBuildingAimingPart(gameResult.SourceTile);
            SpawnEffectAtPosition(basePosition, Pooling.VisualEffectsPoolType.UndeadBuildingBaseEffect, 0.1f, 0f, 0.1f, false, default(Vector3));
            yield return new WaitForSeconds(effectToPopupTime);
            // The popup shows AffectedTileDataAmount at the same position as the impact effect.
            ShowIconPopup(Pooling.EffectIconPoolType.Damage, basePosition, gameResult.AffectedTileDataAmount);
            onFinished();
        }
    }
}
