/*
 * Plays a hero ability that casts a card onto a tile: the payload names a card template whose
 * level is set from the result's amount, the hero loops ability animations with optional audio,
 * and the card is shown either through the opponent card display or by drawing it from the local
 * player's bin onto the grid. After that display, the loop end is scheduled, audio stops and
 * onFinished fires.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Audio;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Configs.Cards;
    using Pelsara.Mirage.Configs.Players;
    using Pelsara.Mirage.Graphics;
    using Pelsara.Mirage.UI.Visualizers;
    using Pelsara.Mirage.UI.Windows.Gameplay;
    using UnityEngine;
    using System;

    public class SpellCasterAbilityEffectListener : GenericEffectListener {

        // interface services
        private readonly ServiceReference<ICardConfigManager> cardConfigManager = default;
        private readonly ServiceReference<PlayerCardVisualsController> playerCardVisuals = default;

        // variables
        [SerializeField] private AudioContext abilityAudio = default;
        [SerializeField] private float endAbilityDelay = 0.5f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            // The payload is used as the template id, so an empty one finishes at once with no
            // animation.
            if (string.IsNullOrEmpty(gameResult.GenericValue)) {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished) {

            // find card visuals
            HeroPawn heroPawn = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero).SpawnedPawn;
            heroPawn.StartAbilityLoop(new[] { 2, 3, 4 });

            // Optional; when assigned it plays for the whole display and is stopped before
            // onFinished.
            if (abilityAudio != null) {

                abilityAudio.Play();

            }

            // show animation
            if (gameResult.Player.GetPlayerType() == PlayerType.RemotePlayer) {

                yield return ShowRemotePlayerEffect(gameResult);

            } else {

                yield return ShowLocalPlayerEffect(gameResult);

            }

            // Not yielded, so onFinished runs right away and the pawn keeps looping for
            // endAbilityDelay after it.
            Routine.WaitForSeconds(endAbilityDelay, () => {

                heroPawn.EndAbilityLoop(new[] { 2, 3, 4 });

            });

            if (abilityAudio != null) {

                abilityAudio.Stop();

            }

            onFinished();
        }

        private IEnumerator ShowRemotePlayerEffect(GenericAbilityEffectResult gameResult) {

            CardTemplate template = cardConfigManager.Reference.GetCardTemplate(gameResult.GenericValue);

            // Sets the level on the template returned by the config manager before it is
            // displayed.
            template.Level = gameResult.GenericAmount;

            yield return OpponentCardDisplayController.PlayCardAnimation(gameResult.AffectedTile, template);

        }

        private IEnumerator ShowLocalPlayerEffect(GenericAbilityEffectResult gameResult) {

            CardTemplate template = cardConfigManager.Reference.GetCardTemplate(gameResult.GenericValue);

            template.Level = gameResult.GenericAmount;

            CardVisuals visuals = visualsService.Reference.GetCardVisuals(template, CardVisuals.Size.Small);

            // The extract state lasts only while the card sits at the bin anchor and is hidden
            // after the 0.5 second pause.
            playerCardVisuals.Reference.BinController.ShowExtractCard();

            visuals.ShowAt(playerCardVisuals.Reference.BinController.CardAnchor, Vector3.zero, 0.7f, default(Quaternion), false, false,
                false, CardVisuals.Size.Big, 1f);

            yield return new WaitForSeconds(0.5f);

            playerCardVisuals.Reference.BinController.HideExtractCard();

            // The grid play takes 0.6 seconds, and the following 1 second wait outlasts it before
            // the visuals are released.
            AnimateCardOnGrid.PlayCardOnGridUnit(visuals, gameResult.AffectedTile, 0.6f);

            yield return new WaitForSeconds(1f);

            visualsService.Reference.ReleaseCardVisuals(visuals);
        }
    }
}
