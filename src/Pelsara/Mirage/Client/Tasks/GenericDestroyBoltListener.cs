/*
 * Plays the visuals for a destroy-type ability result, and reports completion through a callback.
 * For each affected tile it fires one pooled bolt from a shared start point toward that tile and
 * places a pooled destroy icon at the target. Each bolt's routine is wrapped in a promise that
 * then shows and despawns its icon. All per-tile promises are joined, so the callback runs only
 * after every bolt sequence ends.
 */
using Pelsara.Framework.Routines;
using System;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using Pelsara.Mirage.Graphics;
using System.Linq;
using Promises;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericDestroyBoltListener : GenericEffectListener
    {
        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no targets there is nothing to animate, so the callback is invoked at once
            // rather than waiting on an empty promise set.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            // onFinished runs when the joined promise from FireBolts is done.
            FireBolts(gameResult).Done(onFinished);
        }

        private IPromise FireBolts(Results.GenericAbilityEffectResult gameResult)
        {
            Vector3 startPosition = Vector3.zero;
            // An OnPlay trigger launches from the acting player's base; every other trigger type
            // launches from the source tile's visuals.
            switch(gameResult.AbilityTriggerType)
            {
                case AbilityTriggerType.OnPlay:
                    startPosition = abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());
                    break;
                default:
                    startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
                    break;
            }

            List<IPromise> fireBoltPromises = new List<IPromise>();
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                // A tile holding a base redirects the bolt to the base position of that base's
                // controller instead of the tile itself.
                if (gameResult.AffectedTiles[i].Base != null)
                {
                    targetPosition = abilityService.Reference.GetPlayerBasePosition(gameResult.AffectedTiles[i].Base.Controller.GetPlayerType());
                }

                // The pooled bolt is spawned half a unit above the start point.
                Vector3 bolStartPosition = startPosition + Vector3.up * 0.5f;
                PlayBoltEffect boltEffect = SimplePool.SpawnType<VisualEffectsPoolType>(
                    VisualEffectsPoolType.GenericDamageBolt, bolStartPosition
                ).GetComponent<PlayBoltEffect>();

                EffectIcon effectIcon = SimplePool.SpawnType<EffectIconPoolType>(
                    EffectIconPoolType.Destroy, targetPosition
                ).GetComponent<EffectIcon>();

                fireBoltPromises.Add(
                    Promise.Routine(
                        boltEffect.TriggerStartEffectRoutine(
                            startPosition, targetPosition, 0.3f, 0.5f, 2f
                        )
                    )
                    .Then(() => effectIcon.Show())
                    .Then(() => effectIcon.Despawn())
                );
            }

            // Resolves once every per-tile chain has finished.
            return Promise.All(fireBoltPromises);
        }
    }
}
