/*
 * Shows an area effect on the source tile and then puts a destroy icon on each affected tile. A
 * fixed half-second gap separates the area effect from the icons. The callback runs after the
 * nested icon sequence has been yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{

    /// <summary>
    /// Ability trigger = Destroy
    /// Animation = Area appears on the tile around the source tile and removes affected tiles
    /// </summary>
    public class GenericAreaDestroyListener : GenericEffectListener
    {
        // Properties
        public override bool ShowTrigger => true;



        // Public methods
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }
            Routine.Start(ShowArea(gameResult, onFinished));
        }



        // Private methods
        private IEnumerator ShowArea(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 startPosition = Vector3.zero;
            startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            // Spawned 0.1 units above the tile, likely to sit just over its surface.
            PoolMember damageEffect = SimplePool.SpawnType(VisualEffectsPoolType.GenericDamageArea, startPosition + Vector3.up * 0.1f, Quaternion.identity);
            var abilityEffect = damageEffect.GetComponent<PlayAbilityEffect>();
            // Started without waiting; the fixed delay below sets the pace instead.
            Routine.Start(abilityEffect.TriggerStartEffectRoutine(0, 1));
            yield return new WaitForSeconds(0.5f);
            // The nested sequence is yielded, so onFinished follows it.
            yield return ShowAffected(gameResult);
            onFinished();
        }

        private IEnumerator ShowAffected(GenericAbilityEffectResult gameResult)
        {
            var promises = new List<IPromise>();


            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                var effectIcon = SimplePool
                    .SpawnType(EffectIconPoolType.Destroy, targetPosition,
                        Quaternion.identity).GetComponent<EffectIcon>();
                // Each icon despawns itself once its Show promise resolves.
                promises.Add(effectIcon.Show().Then(() => effectIcon.Despawn()));
            }

            yield return   Promise.All(promises);
        }
    }
}
