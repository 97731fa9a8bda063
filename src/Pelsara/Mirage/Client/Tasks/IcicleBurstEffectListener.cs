/*
 * Shows an icicle burst over a result's affected tile, reports the step finished, and then spawns
 * a generic destroy effect at the same spot a moment later.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Pooling;
    using UnityEngine;
    using System;

    public class IcicleBurstEffectListener : GenericEffectListener {

        // time animation effect from activate to destroy tile effect
        [SerializeField] private float effectToFinishTime = 1f;

        // wait time for actual tile destruction effect upon actual consequence
        [SerializeField] private float finishToDestroyTime = 0.1f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            Routine.Start(ShowEffect(gameResult, onFinished));

        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished) {

            // No empty check is made here, so the result is expected to name an affected tile.
            var affectedTile = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile);

            Vector3 targetPosition = affectedTile.transform.position;

            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.IcicleBurst, 0f, 0f, 3f);

            yield return new WaitForSeconds(effectToFinishTime);

            // The callback fires before the destroy effect, so whatever runs next overlaps it;
            // with defaults the destroy effect appears 1.1 seconds after start, 0.1 after the
            // callback.
            onFinished();

            yield return new WaitForSeconds(finishToDestroyTime);

            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.GenericDestroyEffect);

        }

    }
}
