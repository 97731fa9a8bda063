/*
 * Plays a bolt-and-icon animation for an ability effect result, then reports completion through a
 * callback. OnResultActivated skips the animation when no tiles are affected. Otherwise FireBolts
 * builds one promise chain per affected tile: a pooled bolt plays between the trigger point and
 * the tile, then a pooled damage or heal icon is shown and despawned. The callback runs once the
 * combined promise of all chains completes.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;
using Promises;

namespace Pelsara.Mirage.Client.Tasks
{
    /// <summary>
    /// Ability trigger = Destroy
    /// Animation = Bolt that connects the base tile and all affected tiles the damage amount
    /// </summary>
    public class DestroyDamageBoltListener : GenericEffectListener
    {
        // Properties
        public override bool ShowTrigger => true;



        // Public methods
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles the callback is still invoked directly, so the caller is
            // never left waiting.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }
            FireBolts(gameResult).Done(onFinished);
        }



        // Private methods
        private IPromise FireBolts(GenericAbilityEffectResult gameResult)
        {
            Vector3 targetPosition = Vector3.zero;
            // OnPlay results anchor the bolts at the acting player's base position; every other
            // trigger type uses the source tile's visual position.
            switch (gameResult.AbilityTriggerType)
            {
                case AbilityTriggerType.OnPlay:
                    targetPosition = abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());
                    break;
                default:
                    targetPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
                    break;
            }

            var promises = new List<IPromise>();
            for(int i=0; i<gameResult.AffectedTiles.Length; i++)
            {
                var startPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                // A tile holding a Base takes its controller's base position in place of the
                // tile's visual position.
                if (gameResult.AffectedTiles[i].Base != null)
                {
                    startPosition = abilityService.Reference.GetPlayerBasePosition(gameResult.AffectedTiles[i].Base.Controller.GetPlayerType());
                }

                // The bolt spawns half a unit above the target point, not at the target itself.
                var endPosition = targetPosition + Vector3.up * 0.5f;
                var boltEffectMember = SimplePool.SpawnType(VisualEffectsPoolType.GenericDamageBolt, endPosition,
                    Quaternion.identity);
                var boltEffect = boltEffectMember.GetComponent<PlayBoltEffect>();

                // Stored amounts are negated, so an amount of -3 gives damage 3, while an amount
                // of 0 selects the heal icon, which is shown without a value.
                var damage = gameResult.AffectedTileData[i].amount * -1;
                EffectIcon effectIcon = null;
                var iconType = damage == 0 ? EffectIconPoolType.Heal : EffectIconPoolType.Damage;
                effectIcon = SimplePool.SpawnType(iconType, startPosition, Quaternion.identity).GetComponent<EffectIcon>();

                // Each chain runs in order: bolt routine, then icon display, then icon despawn.
                promises.Add(Promise.Routine(boltEffect.TriggerStartEffectRoutine(targetPosition, startPosition, 0.3f, 0.5f, 2.0f))
                    .Then(() =>
                    {
                        if (damage == 0)
                        {
                            return effectIcon.Show();
                        }

                        return effectIcon.ShowValue(damage);
                    })
                    .Then(() => effectIcon.Despawn()));
            }

            // The returned promise combines every chain, and the callback waits on it.
            return Promise.All(promises);
        }
    }
}
