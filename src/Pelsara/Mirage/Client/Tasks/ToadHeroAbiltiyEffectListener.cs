/*
 * Plays a hero ability that can jump the hero to a second tile and heal there: ShowEffect picks
 * the target, runs the jump when there is more than one affected tile and the heal when the
 * result's amount is positive, then calls onFinished. The targetPosition field carries the chosen
 * position from ShowEffect into DoJump and ShowHealEffect, so it must be set before either starts.
 * An empty affected-tile list finishes at once.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Audio;
    using DG.Tweening;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Graphics;
    using Pelsara.Mirage.Pooling;
    using Pelsara.Pooling;
    using UnityEngine;
    using System;

    public class ToadHeroAbiltiyEffectListener : GenericEffectListener {

        // variables
        [SerializeField] private AudioContext abilityAudio = default;
        [SerializeField] private AudioContext jumpAudio = default;

        // time the hero takes to look at the target
        [SerializeField] private float lookAtDuration = 0.1f;

        // time from start of animation to start movement
        [SerializeField] private float animationToMoveTime = 0.3f;

        // time the hero takes to move from one tile to the next
        [SerializeField] private float movementDuration = 0.8f;

        // ease of movement - use this to denote a jump
        [SerializeField] private Ease movementEase = Ease.InOutCubic;

        // time to turn around back to original position
        [SerializeField] private float moveToRotateBackTime = 0.3f;

        // time according to animation from heal start to popup time
        [SerializeField] private float healToPopupTime = 0.5f;

        // time according to animation from popup time to finish
        [SerializeField] private float popupToFinishTime = 0.3f;

        private Vector3 targetPosition;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            if (gameResult.AffectedTiles.Length <= 0) {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished) {

            var previousTile = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile);

            targetPosition = previousTile.transform.position;

            // AbilityIterator is raised around the jump and lowered again before
            // AffectedTileDataAmount is read, so the heal check uses the result at its original
            // iterator value.
            gameResult.AbilityIterator++;

            // With two or more tiles the hero jumps to the tile at index 1 and the heal plays
            // there; with one tile there is no jump and the heal plays at AffectedTile's position.
            if (gameResult.AffectedTiles.Length > 1) {

                var currentTile = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[1]);

                targetPosition = currentTile.transform.position;

                Routine jumpEffect = Routine.Start(DoJump(gameResult));

                yield return jumpEffect;

            }

            gameResult.AbilityIterator--;

            if (gameResult.AffectedTileDataAmount > 0) {

                Routine healEffect = Routine.Start(ShowHealEffect(gameResult));

                yield return healEffect;

            }
            
            onFinished();
        }

        private IEnumerator DoJump(GenericAbilityEffectResult gameResult) {

            HeroVisuals hero = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero);

            hero.SpawnedPawn.LookAtTarget(targetPosition, lookAtDuration);

            yield return new WaitForSeconds(lookAtDuration);

            // show animation
            base.TriggerHeroAbilityAnimation(gameResult.SourceTile);

            jumpAudio.Play();

            yield return new WaitForSeconds(animationToMoveTime);

            Sequence moveSequence = DOTween.Sequence();

            moveSequence.Append(hero.SpawnedPawn.transform.DOMove(targetPosition, movementDuration)
                .SetEase(movementEase));

            moveSequence.Play();

            float defaultSpeed = hero.SpawnedPawn.MoveSpeed;

            float dist = Vector3.Distance(hero.SpawnedPawn.transform.position, targetPosition);

            // Temporarily matches the pawn's move speed to the tween, e.g. 2.4 units over 0.8
            // seconds gives 3 units per second; the old speed is restored once the move time has
            // passed.
            hero.SpawnedPawn.MoveSpeed = dist / movementDuration;

            // Records the target as the hero's world position as the tween starts rather than
            // after it ends.
            hero.UpdateWorldPosition(targetPosition);

            yield return new WaitForSeconds(movementDuration);

            hero.SpawnedPawn.MoveSpeed = defaultSpeed;

            // Not yielded, so the heal can begin before the pawn turns back, which with defaults
            // happens 0.3 seconds after landing.
            Routine.WaitForSeconds(moveToRotateBackTime, () => {

                hero.SpawnedPawn.LookForward(lookAtDuration);

            });
        }

        private IEnumerator ShowHealEffect(GenericAbilityEffectResult gameResult) {

            abilityAudio.Play();

            PoolMember healEffect = SimplePool.SpawnType(VisualEffectsPoolType.HealEffectAffected, targetPosition + (Vector3.up * 0.1f), Quaternion.identity, 0f);

            // The effect's start routine runs on its own; this coroutine paces itself only by the
            // popup waits.
            Routine.Start(healEffect.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(0f, 1f));
            
            yield return new WaitForSeconds(healToPopupTime);

            int amount = gameResult.AffectedTileDataAmount;

            ShowIconPopup(EffectIconPoolType.Heal, targetPosition, amount);

            yield return new WaitForSeconds(popupToFinishTime);

        }
    }

}
