/*
 * Plays a hero ability over every affected tile: the hero pawn loops ability animations, audio
 * plays, and a rodent effect spawns on each affected tile, while the end of the loop is left to a
 * separate timer. An empty tile list finishes at once.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Audio;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Pooling;
    using UnityEngine;
    using System;

    public class RodentHeroAbilityEffectListener : GenericEffectListener {

        // variables
        [SerializeField] private AudioContext abilityAudio = default;
        [SerializeField] private float animationToEffectTime = 0.3f;
        [SerializeField] private float effectDuration = 1f;
        [SerializeField] private float effectToFinishTime = 0.8f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            if (gameResult.AffectedTiles.Length <= 0) {
                onFinished();
                return;
            }

            Routine.Start(ShowAbility(gameResult, onFinished));
        }

        private IEnumerator ShowAbility(GenericAbilityEffectResult gameResult, Action onFinished) {

            var heroPawn = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero).SpawnedPawn;

            // Must stay paired with the EndAbilityLoop call scheduled below, which passes the same
            // indices.
            heroPawn.StartAbilityLoop(new[] { 3, 4 });

            yield return new WaitForSeconds(animationToEffectTime);

            abilityAudio.Play();

            Routine[] rats = new Routine[gameResult.AffectedTiles.Length];

            for (int index = 0; index < gameResult.AffectedTiles.Length; index++) {
                rats[index] = SpawnEffectAtTile(gameResult.AffectedTiles[index], VisualEffectsPoolType.RodentHeroAffected, 0.1f, 0, effectDuration);
            }
            
            // Not yielded, so the coroutine carries on; with defaults the loop ends 0.3 + 1.3 =
            // 1.6 seconds after start, while onFinished fires at 0.3 + 0.8 = 1.1.
            Routine.WaitForSeconds(effectDuration + animationToEffectTime, () => {

                heroPawn.EndAbilityLoop(new[] { 3, 4 });

            });

            yield return new WaitForSeconds(effectToFinishTime);

            onFinished();
        }
    }
}
