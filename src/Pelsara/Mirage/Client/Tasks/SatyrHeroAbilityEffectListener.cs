/*
 * Shows a card gained through a hero ability: the card named by the first comma-separated entry of
 * the payload is taken from its persistent visuals, popped up over the hero's tile, and then sent
 * into the local player's hand or flown off screen for the opponent. Both exits finish before the
 * final wait and onFinished, so the callback marks the end of the card's movement.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Audio;
    using DG.Tweening;
    using Pelsara.Mirage.UI.Visualizers;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Configs.Players;
    using Pelsara.Mirage.UI.Windows.Gameplay;
    using UnityEngine;
    using System;
    using Pelsara.Framework.Core.ServiceLocator;

    public class SatyrHeroAbilityEffectListener : GenericEffectListener {

        // services
        private readonly ServiceReference<IGrid> grid = default;
        private readonly ServiceReference<PlayerCardVisualsController> playerCardVisuals = default;

        // animation time from card to play - this should match card time from hero animation
        [SerializeField] private float animationToCardTime = 0.5f;

        // hot seat time after card spawns before animating to player hand
        [SerializeField] private float cardPopupDuration = 0.4f;

        // card popup duration before flying into player hand or flying to opponent grid
        [SerializeField] private float cardPopupToMoveTime = 0.8f;

        // card move before exit flying to opponent hand
        [SerializeField] private float playerCardMoveDuration = 0.5f;

        // card move before exit flying to opponent hand
        [SerializeField] private float opponentCardMoveDuration = 0.5f;

        // time until effect completes and next sequence
        [SerializeField] private float moveToFinishTime = 0f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {
            
            if (string.IsNullOrEmpty(gameResult.GenericValue)) {
                onFinished();
                return;
            }

            // Only the first entry is read as a card id; any further entries are ignored here.
            string[] splitValue = gameResult.GenericValue.Split(',');
            CardVisuals vis = visualsService.Reference.GetPersistentCardVisuals(ClientModel<Cards.Card>.FromId(splitValue[0]));
            
            Routine.Start(ShowEffect(gameResult, vis, onFinished));

        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, CardVisuals visuals, Action onFinished) {

            Vector3 uiPosition = grid.Reference.CoordinatesToUIPosition(gameResult.SourceTile.Coordinates);

            // show animation
            TriggerHeroAbilityAnimation(gameResult.SourceTile);

            yield return new WaitForSeconds(animationToCardTime);

            // Shown at the hero's UI position on the window's root transform before rising 200
            // units at 0.8 scale to the big size.
            visuals.ShowAt(windowService.Reference.RectTransform, uiPosition, 0.2f, default(Quaternion), false, false, false, CardVisuals.Size.None, 0.5f);

            visuals.AnimateTo(cardPopupDuration, null, uiPosition + (Vector3.up * 200), Vector3.one * 0.8f,
                true, CardVisuals.Size.Big, 1f, Ease.OutBack);

            // Counted from the same moment as the popup tween, so with defaults the card rests 0.4
            // seconds at the top before its exit begins.
            yield return new WaitForSeconds(cardPopupToMoveTime);

            if (gameResult.Player.GetPlayerType() == PlayerType.LocalPlayer) {

                yield return LocalPlayerCardExit(visuals);

            } else {

                yield return RemotePlayerCardExit(visuals);

            }

            yield return new WaitForSeconds(moveToFinishTime);

            onFinished();
        }

        private IEnumerator LocalPlayerCardExit(CardVisuals visuals) {

            // The hand controller takes over the visuals with the same duration the wait below
            // uses, so they are not released here, unlike on the opponent path.
            playerCardVisuals.Reference.HandVisualsController.AddNewCard(visuals, playerCardMoveDuration);

            yield return new WaitForSeconds(playerCardMoveDuration);
        }

        private IEnumerator RemotePlayerCardExit(CardVisuals visuals) {

            // Flies straight up to the fixed point (0, 1300) at 0.4 scale; the visuals are
            // released after the tween completes.
            yield return visuals.AnimateTo(opponentCardMoveDuration, null, new Vector3(0f, 1300f), Vector3.one * 0.4f, true, CardVisuals.Size.None, 1f, Ease.InQuad).WaitForCompletion();

            visualsService.Reference.ReleaseCardVisuals(visuals);

        }

    }
}
