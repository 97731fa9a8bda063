/*
 * Plays a hero ability that puts a card onto a tile: the hero loops one ability animation, and for
 * anyone but the remote player the card named by the payload is popped up from its persistent
 * visuals and played onto the affected tile. For the remote player only the loop starts and ends,
 * and with the default zero delay nothing else is shown before onFinished.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.Routines;
    using DG.Tweening;
    using Pelsara.Mirage.Client.Cards;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Configs.Cards;
    using Pelsara.Mirage.Configs.Players;
    using Pelsara.Mirage.Graphics;
    using Pelsara.Mirage.UI.Visualizers;
    using Pelsara.Mirage.UI.Windows.Gameplay;
    using UnityEngine;
    using System;

    public class UndeadHeroAbilityEffectListener : GenericEffectListener {

        private readonly ServiceReference<ICardConfigManager> cardConfigManager = default;
        private readonly ServiceReference<PlayerCardVisualsController> playerCardVisuals = default;

        // animation variablkes
        [SerializeField] private float animationToEffectTime = 0f;

        // card animation variables
        [SerializeField] private int playerCardPopupHeight = 500;
        [SerializeField] private float playerCardPopupDuration = 0.3f;
        [SerializeField] private float playerCardPopupToPlayTime = 1f;
        [SerializeField] private float playerCardPlayDuration = 0.5f;
        [SerializeField] private float playerCardPlayToFinishTime = 0.1f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            // The payload is read as a card id, so an empty one finishes at once.
            if (string.IsNullOrEmpty(gameResult.GenericValue)) {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));

        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished) {

            HeroPawn heroPawn = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero).SpawnedPawn;
            heroPawn.StartAbilityLoop(new[] { 2 });

            yield return new WaitForSeconds(animationToEffectTime);

            // Any player type other than remote, including the local player, takes the card path.
            if (gameResult.Player.GetPlayerType() != PlayerType.RemotePlayer) {

                yield return ShowLocalPlayerEffect(gameResult);

            }

            heroPawn.EndAbilityLoop(new[] { 2 });

            onFinished();
        }

        private IEnumerator ShowRemotePlayerEffect(GenericAbilityEffectResult gameResult) {

            Card card = ClientModel<Card>.FromId(gameResult.GenericValue);
            
            yield return OpponentCardDisplayController.PlayCardAnimation(gameResult.AffectedTile, card);

        }

        private IEnumerator ShowLocalPlayerEffect(GenericAbilityEffectResult gameResult) {

            Card card = ClientModel<Card>.FromId(gameResult.GenericValue);

            CardVisuals cardVisuals = visualsService.Reference.GetPersistentCardVisuals(card);

            // Moves the card up by playerCardPopupHeight from where it currently sits, 500 units
            // with defaults, at 0.7 scale and big size; not awaited, so the 1 second wait covers
            // its 0.3 second tween.
            cardVisuals.AnimateTo(playerCardPopupDuration, null, cardVisuals.transform.position + (playerCardPopupHeight * Vector3.up),
                Vector3.one * 0.7f, true, CardVisuals.Size.Big, 1, Ease.OutQuad);

            yield return new WaitForSeconds(playerCardPopupToPlayTime);

            AnimateCardOnGrid.PlayCardOnGridUnit(cardVisuals, gameResult.AffectedTile, playerCardPlayDuration);

            // With defaults this returns 0.1 seconds into the 0.5 second grid play, so the loop
            // ends and onFinished fires while the card is still moving.
            yield return new WaitForSeconds(playerCardPlayToFinishTime);

            // player will remove the card after as they perceive they are playing it themselves

        }

    }
}
