/*
 * Animates the knight building's ranged attack for a generic ability result. The building's aiming
 * part turns toward the affected tile, and its ability animation starts after a short delay. A
 * pooled arrow bolt then flies from the source tile to the target. After the bolt lands, the aim
 * is reset, a damage effect spawns, and a damage popup follows before onFinished is called. Both
 * endpoints are raised by configurable height offsets. A result with no affected tiles or no
 * source tile finishes at once without any visuals.
 */
using System;
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class B002_KnightBuildingAbilityEffectListener : GenericEffectListener
    {
        [SerializeField]
        private float startHeightOffset;

        [SerializeField]
        private float endHeightOffset;

        [SerializeField]
        private float animationDelay = 0.2f;

        [SerializeField]
        private float boltDuration = .5f;
        [SerializeField]
        private float effectToPopupTime = .3f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // onFinished must be called on this early exit, because otherwise only the ShowEffect
            // coroutine calls it and the result would never complete.
            if (gameResult.AffectedTiles.Length <= 0 || gameResult.SourceTile == null)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));

        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            startPosition.y += startHeightOffset;
            // The target is the single AffectedTile; the guard above only checks that
            // AffectedTiles is not empty.
            Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            targetPosition.y += endHeightOffset;
            yield return RotateBuildingAimingPart(gameResult.SourceTile, targetPosition);
            
            // This delay is not yielded, so the building's animation plays while the bolt is
            // already in flight.
            Routine.WaitForSeconds(animationDelay, () => TriggerBuildingAbilityAnimation(gameResult.SourceTile));

            float duration = boltDuration;
            yield return FireBolt(startPosition, targetPosition, VisualEffectsPoolType.B002_KnightBuildingArrow,0.5f, 0.1f, 0f, duration, 2f, false, true, false, 1f, 0.5f);

            // The aiming part is reset only after FireBolt's routine ends, so the building stays
            // pointed at the target while the arrow travels.
            ResetBuildingAimingPart(gameResult.SourceTile);
            
            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.GenericDamageAffected, 0.1f);
            
            // The damage number appears effectToPopupTime seconds after the impact effect, which
            // gives a 0.3 s gap with the default value.
            yield return new WaitForSeconds(effectToPopupTime);
            
            ShowIconPopup(EffectIconPoolType.Damage,targetPosition, gameResult.AffectedTileDataAmount);

            onFinished();
        }
    }
}
