/*
 * Fires one bolt from the player's base to the source tile and then spawns an area effect on that
 * tile. The bolt and area routines run on their own, and fixed waits set the timing: 0.4 s to the
 * area, then 0.5 s to the callback. That gives 0.9 s in total, whatever the number of affected
 * tiles. The affected tiles only decide whether anything plays at all.
 */
using System;
using System.Collections;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericBoltAreaSpawnListener : GenericEffectListener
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
            Routine.Start(FireBolt(gameResult, onFinished));
        }

        // Private methods
        private IEnumerator FireBolt(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            var startPosition = abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());

            // The bolt object is spawned 0.5 units above the base.
            var boltEffect = SimplePool.SpawnType(VisualEffectsPoolType.GenericSpellBolt, startPosition + Vector3.up * 0.5f, Quaternion.identity);
            var playEffect = boltEffect.GetComponent<PlayBoltEffect>();

            // Not waited on; the 0.4 s wait stands in for the bolt's travel time.
            Routine.Start(playEffect.TriggerStartEffectRoutine(startPosition, targetPosition, 0.3f, 0.5f, 2));

            yield return new WaitForSeconds(0.4f);
            ShowArea(gameResult);

            yield return new WaitForSeconds(0.5f);
            onFinished();
        }

        private void ShowArea(GenericAbilityEffectResult gameResult)
        {
            var startPosition = Vector3.zero;
            startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            // Spawned 0.1 units above the source tile.
            PoolMember damageEffect = SimplePool.SpawnType(VisualEffectsPoolType.GenericAreaSpawn, startPosition + Vector3.up * 0.1f, Quaternion.identity);
            var abilityEffect = damageEffect.GetComponent<PlayAbilityEffect>();
            Routine.Start(abilityEffect.TriggerStartEffectRoutine(0, 1));
        }
    }
}
