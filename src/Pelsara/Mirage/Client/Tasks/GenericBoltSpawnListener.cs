/*
 * Plays the client visuals for an ability result that spawns things on tiles. A bolt flies from a
 * start point to every affected tile, a spawn shape then appears at each target, and the caller's
 * onFinished runs after a short delay. OnResultActivated either finishes at once when there are no
 * affected tiles or starts ShowEffect. On the non-empty path, ShowEffect holds the whole timeline
 * and is the only place that calls onFinished.
 */
using Pelsara.Framework.Routines;
using System;
using System.Collections;
using UnityEngine;

using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.Configs.Players;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericBoltSpawnListener : GenericEffectListener
    {
        /// <summary>
        /// Passed as an argument to every FireBolt call.
        /// </summary>
        [SerializeField] private float boltDuration = 0.5f;
        /// <summary>
        /// Pause between spawning the shapes and invoking onFinished.
        /// </summary>
        [SerializeField] private float effectToFinishTime = 0.1f;
        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles there is nothing to animate, so the callback runs right away
            // and no routine is started.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            TriggerBuildingAbilityAnimation(gameResult.SourceTile);

            Vector3 startPosition = Vector3.zero;
            // OnPlay triggers, and results without a source tile, start from the owning player's
            // base. The null check also keeps the else branch from looking up visuals for a
            // missing tile.
            if (gameResult.AbilityTriggerType == AbilityTriggerType.OnPlay || gameResult.SourceTile == null)
            {
                startPosition = abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());
            }
            else
            {
                startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            }

            // Both arrays are indexed in step with AffectedTiles, so the second loop can reuse the
            // stored targets after the bolts land.
            Routine[] routines = new Routine[gameResult.AffectedTiles.Length];
            Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                routines[i] = FireBolt(startPosition, targetPositions[i], VisualEffectsPoolType.GenericSpawnBolt, 0.5f, 0.1f, 0, boltDuration, 2);
            }

            // Shapes appear only after every bolt routine has ended, so the slowest bolt sets the
            // timing.
            yield return new WaitForRoutines(routines);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.GenericSpawnShape,0.05f);
            }

            yield return new WaitForSeconds(effectToFinishTime);
            onFinished();
        }
    }
}
