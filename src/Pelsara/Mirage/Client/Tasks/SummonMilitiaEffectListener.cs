/*
 * Animates a militia summon. It spawns an effect at a fixed, inspector-set world position and
 * waits effectToAreaTime. It then spawns a smaller effect on each affected tile and waits
 * areaToSpawnTime before it releases the queue. With no affected tiles both waits still happen, so
 * the queue is held for their sum: 1 second with the defaults.
 */
using System.Collections;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Routines;
using UnityEngine;
namespace Pelsara.Mirage.Client.Tasks {
    public class SummonMilitiaEffectListener : GenericEffectListener {
        [SerializeField]
        private float effectToAreaTime = 0.5f;
        [SerializeField]
        private float areaToSpawnTime = 0.5f;
        /// <summary>
        /// A world position, not an offset from any tile; its default is the world origin.
        /// </summary>
        [SerializeField]
        private Vector3 effectPosition = Vector3.zero;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }
        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        private IEnumerator ShowEffect(Results.GenericAbilityEffectResult gameResult, System.Action onFinished) {
            SpawnEffectAtPosition(effectPosition, Pooling.VisualEffectsPoolType.SummonMilitia, 0.1f, 0f, 1f, false, default(Vector3));
            yield return new WaitForSeconds(effectToAreaTime);
            var targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            for ( var i = 0; i < gameResult.AffectedTiles.Length; i++ ) {
                targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                SpawnEffectAtPosition(targetPositions[i], Pooling.VisualEffectsPoolType.SummonMilitiaAffected, 0.05f, 0f, 1f, false, default(Vector3));
            }
            // The delay runs after the tile effects have started, so the queue moves on while they
            // may still be playing.
            yield return new WaitForSeconds(areaToSpawnTime);
            onFinished();
        }
    }
}
