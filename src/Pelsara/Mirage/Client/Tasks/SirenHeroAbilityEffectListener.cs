/*
 * Plays a hero ability that charms one target: the hero animation and optional random audio start,
 * then a charm effect spawns at the result's affected tile, a damage icon popup shows the result's
 * amount there, and onFinished follows. An empty affected-tile list finishes at once.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Audio;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Configs.Cards;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Pooling;
    using UnityEngine;
    using System;

    public class SirenHeroAbilityEffectListener : GenericEffectListener {
        
        [SerializeField] private AudioGroup abilityAudio = default;
        [SerializeField] private float animationToEffectTime = 0.5f;
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float popupToFinishTime = 0.5f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            if (gameResult.AffectedTiles.Length <= 0) {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));

        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished) {

            // show animation
            base.TriggerHeroAbilityAnimation(gameResult.SourceTile);

            // Audio is optional; an unassigned group skips the sound while the animation still
            // plays.
            if (abilityAudio != null) {

                abilityAudio.PlayRandom();

            }

            yield return new WaitForSeconds(animationToEffectTime);

            var target = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile);

            // Read once and reused for both the charm effect and the popup.
            Vector3 targetPosition = target.transform.position;

            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.SirenHeroCharmed);

            yield return new WaitForSeconds(effectToPopupTime);

            // With defaults the popup appears 0.5 + 0.3 = 0.8 seconds after start and onFinished
            // fires at 1.3.
            ShowIconPopup(EffectIconPoolType.Damage, targetPosition, gameResult.AffectedTileDataAmount);

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }

    }
}
