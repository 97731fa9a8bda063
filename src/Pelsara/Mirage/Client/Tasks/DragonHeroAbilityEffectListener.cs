/*
 * Plays the dragon hero's ability: the hero pawn dies, and a bolt flies from above its tile to
 * each affected tile. ShowEffect starts the ability animation and schedules the pawn's death
 * animationToDeathTime later without waiting for it. After animationToEffectTime it starts one
 * routine per affected tile and waits for all of them before calling onFinished. Each routine
 * picks spawn, heal or damage visuals from that tile's amount and owner. All three fire a bolt,
 * pause on it, and spawn an impact effect; they differ only in the popup and the trailing wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;

using DG.Tweening;

namespace Pelsara.Mirage.Client.Tasks
{
    public class DragonHeroAbilityEffectListener : GenericEffectListener
    {
        [SerializeField]
        private float animationToDeathTime = 0.3f;

        [SerializeField]
        private float animationToEffectTime = 0.3f;

        [SerializeField]
        private float boltSpeed = 1f;

        [SerializeField]
        private float boltMinDuration = 0.5f;

        [SerializeField]
        private float boltStartHeight = 1f;

        [SerializeField]
        private float boltCurveHeight = 1f;

        [SerializeField]
        private float spawnEffectToFinishTime = 0.1f;

        [SerializeField]
        private float healEffectToPopupTime = 1f;

        [SerializeField]
        private float healPopupToFinishTime = 0.5f;

        [SerializeField]
        private float damageEffectToPopupTime = 0.5f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // Play animation
            TriggerHeroAbilityAnimation(gameResult.SourceTile);

            // Kill pawn
            Routine.WaitForSeconds(animationToDeathTime, () =>
            {
                // This runs in a timed callback, so the death overlaps the wait below; with both
                // defaults at 0.3 s the pawn dies about when the bolts start.
                var heroVisuals = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero);
                heroVisuals.SpawnedPawn.KillPawn();
            });

            // The source tile position, not the pawn's, is the bolt origin, and each bolt starts
            // 0.8 units above it.
            var startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;

            yield return new WaitForSeconds(animationToEffectTime);

            // Start all animations
            var routines = new Routine[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                var amount = gameResult.AffectedTileData[i].amount;

                // Zero is checked first, so a zero amount gets spawn visuals even on an own tile;
                // non-zero amounts on tiles of the source's player heal, and all others damage.
                if (amount == 0)
                {
                    routines[i] = Routine.Start(ShowSpawnEffect(startPosition + Vector3.up * 0.8f, targetPosition));
                }
                else if (IsPlayerTheSame(gameResult.SourceTile, gameResult.AffectedTiles[i]))
                {
                    routines[i] = Routine.Start(ShowHealEffect(startPosition + Vector3.up * 0.8f, targetPosition, amount));
                }
                else
                {
                    routines[i] = Routine.Start(ShowDamageEffect(startPosition + Vector3.up * 0.8f, targetPosition, amount));
                }
            }

            // onFinished waits for the slowest routine, so the heal path's healPopupToFinishTime
            // and the spawn path's spawnEffectToFinishTime hold it back, while a damage routine
            // ends right at its popup.
            yield return new WaitForRoutines(routines);

            onFinished();
        }

        private IEnumerator ShowDamageEffect(Vector3 startPosition, Vector3 targetPosition, int amount)
        {
            var boltMaxJumpHeight = boltCurveHeight;
            var boltTime = boltSpeed;

            // The routine pauses on FireBolt's returned value before spawning the impact effect;
            // boltSpeed and boltMinDuration are passed through for the flight.
            var boltRoutine = FireBolt(startPosition, targetPosition, VisualEffectsPoolType.DragonHeroDamageBolt, boltStartHeight, 0.1f, 0f, 1f, boltMaxJumpHeight, false, false, true, boltTime, boltMinDuration);

            yield return boltRoutine;

            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.DragonHeroDamageAffected, 0.1f, 0f);

            yield return new WaitForSeconds(damageEffectToPopupTime);

            ShowIconPopup(EffectIconPoolType.Damage, targetPosition, amount);
        }

        private IEnumerator ShowHealEffect(Vector3 startPosition, Vector3 targetPosition, int amount)
        {
            var boltMaxJumpHeight = boltCurveHeight;
            var boltTime = boltSpeed;

            var boltRoutine = FireBolt(startPosition, targetPosition, VisualEffectsPoolType.DragonHeroHealBolt, boltStartHeight, 0.1f, 0f, 1f, boltMaxJumpHeight, false, false, true, boltTime, boltMinDuration);

            yield return boltRoutine;

            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.DragonHeroHealEffect, 0.1f, 0f);

            // With defaults the heal popup comes 1 s after the impact effect, and the routine ends
            // 0.5 s after that.
            yield return new WaitForSeconds(healEffectToPopupTime);

            ShowIconPopup(EffectIconPoolType.Heal, targetPosition, amount);

            yield return new WaitForSeconds(healPopupToFinishTime);
        }

        private IEnumerator ShowSpawnEffect(Vector3 startPosition, Vector3 targetPosition)
        {
            var boltMaxJumpHeight = boltCurveHeight;
            var boltTime = boltSpeed;

            var boltRoutine = FireBolt(startPosition, targetPosition, VisualEffectsPoolType.DragonHeroSpawnBolt, boltStartHeight, 0.1f, 0f, 1f, boltMaxJumpHeight, false, false, true, boltTime, boltMinDuration);

            yield return boltRoutine;

            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.DragonHeroSpawnEffect, 0.1f, 0f);
            yield return new WaitForSeconds(spawnEffectToFinishTime);
        }
    }
}
