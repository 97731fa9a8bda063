/*
 * Plays the construct hero's ability by sliding the hero pawn from its tile onto the affected tile
 * and then removing the hero's spawned visuals. OnResultActivated finishes at once when no tiles
 * are affected. Otherwise ShowEffect starts the ability animation and optional audio, runs a
 * DOTween move of moveDuration with InOutQuad easing, and waits for it to complete plus 0.1 s.
 * Only then does it release the visuals and call onFinished.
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
    public class ConstructHeroAbilityEffectListener : GenericEffectListener
    {
        [SerializeField]
        private AudioContext abilityAudio;

        [SerializeField]
        private float moveDuration = 1f;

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
            TriggerHeroAbilityAnimation(gameResult.SourceTile);

            // abilityAudio is optional; leaving it unassigned skips the sound.
            if(abilityAudio != null)
            {
                abilityAudio.Play();
            }

            var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            var hero = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero);

            var moveSequence = DOTween.Sequence();
            moveSequence.Append(hero.SpawnedPawn.transform.DOMove(targetPosition, moveDuration)
                .SetEase(Ease.InOutQuad));
            moveSequence.Play();

            yield return moveSequence.WaitForCompletion();

            yield return new WaitForSeconds(0.1f);
            
            // Release comes after the move completes because the tween drives the spawned pawn's
            // transform.
            hero.ReleaseSpawnedVisuals();

            onFinished();
        }
    }
}
