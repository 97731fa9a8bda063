/*
 * Plays the raven hero's ability by dropping an effect on every affected tile at once while the
 * hero pawn loops its ability animation. ShowEffect starts the loop, waits animationToEffectTime
 * and plays the audio. It then spawns one effect per tile facing a random horizontal direction and
 * calls onFinished after effectToFinishTime. The loop continues for finishToAnimationEndTime after
 * onFinished, so the caller resumes while the hero is still animating.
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
    public class RavenHeroAbilityEffectListener : GenericEffectListener
    {
        [SerializeField]
        private AudioContext AbilityAudio;

        [SerializeField]
        private float animationToEffectTime = 1f;

        [SerializeField]
        private float effectToFinishTime = 1f;

        [SerializeField]
        private float finishToAnimationEndTime = 1f;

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
            // Show ability starting animation
            var heroPawn = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero).SpawnedPawn;
            heroPawn.StartAbilityLoop(3, 4);

            yield return new WaitForSeconds(animationToEffectTime);

            AbilityAudio.Play();

            // Start random firing on all the affected units
            var positions = new Vector3[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                positions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;

                // A random XZ direction normalised to unit length, added to the tile position,
                // gives each effect its own random facing.
                var randomDirection = (new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f))).normalized;
                var randomLookAt = positions[i] + randomDirection;

                SpawnEffectAtPosition(positions[i], VisualEffectsPoolType.RavenHeroAffected, 0.1f, 0f, 1f, true, randomLookAt);
            }

            yield return new WaitForSeconds(effectToFinishTime);
            
            // onFinished comes before the loop ends; with defaults the caller resumes at 2 s and
            // the loop ends at 3 s.
            onFinished();

            yield return new WaitForSeconds(finishToAnimationEndTime);

            // Show ability ending animation
            heroPawn.EndAbilityLoop(3, 4);
        }
    }
}
