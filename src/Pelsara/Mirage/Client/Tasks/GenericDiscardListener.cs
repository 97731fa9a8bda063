using Pelsara.Framework.Routines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine.UI;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.UI.Visualizers;
using TMPro;
using DG.Tweening;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.UI.Windows.Gameplay;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericDiscardListener : GenericEffectListener
    {
        [SerializeField] private float abilityToShowTime = 0.5f;
        [SerializeField] private float showToDiscardTime = 0.5f;
        [SerializeField] private float discardToHideTime = 0.5f;
        [SerializeField] private float hideToFinishTime = 0.5f;
        /// <summary>
        /// Supplies the bin controller used to show and hide the extract card and to provide the
        /// anchor.
        /// </summary>
        private ServiceReference<PlayerCardVisualsController> playerCardVisuals;

        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // An empty or null GenericValue means there is no card id, so nothing is animated and
            // the callback runs immediately.
            if (string.IsNullOrEmpty(gameResult.GenericValue))
            {
                onFinished();
                return;
            }

            Routine.Start(Discard(gameResult, onFinished));
        }

        private IEnumerator Discard(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // Any player type other than RemotePlayer takes the local path.
            if (gameResult.Player.GetPlayerType() == PlayerType.RemotePlayer)
            {
                yield return ShowRemotePlayerEffect(gameResult, onFinished);
            }
            else
            {
                yield return ShowLocalPlayerEffect(gameResult, onFinished);
            }
        }

        private IEnumerator ShowLocalPlayerEffect(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // The card is resolved from the id string, and its persistent small visual is the
            // object that gets moved.
            Card card = ClientModel<Card>.FromId(gameResult.GenericValue);
            CardVisuals visuals = visualsService.Reference.GetPersistentCardVisuals(card, CardVisuals.Size.Small);
            // Sums three of the four gaps and leaves out discardToHideTime. With the defaults that
            // is 0.5 + 0.5 + 0.5 = 1.5 s.
            float duration = abilityToShowTime + showToDiscardTime + hideToFinishTime;

            SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericCardEffect, 0.1f, 0, duration);

            yield return new WaitForSeconds(abilityToShowTime);

            playerCardVisuals.Reference.BinController.ShowExtractCard();

            yield return new WaitForSeconds(showToDiscardTime);

            // Waits for the DOTween tween to finish. Over discardToHideTime the card moves onto
            // the bin anchor and scales to 0.7 with an OutExpo ease.
            yield return visuals.AnimateTo(
                discardToHideTime,
                playerCardVisuals.Reference.BinController.CardAnchor,
                scale: Vector3.one * 0.7f,
                graphicsSize: CardVisuals.Size.None,
                ease: Ease.OutExpo
            ).WaitForCompletion();

            playerCardVisuals.Reference.BinController.HideExtractCard();

            yield return new WaitForSeconds(hideToFinishTime);
            onFinished();
        }

        private IEnumerator ShowRemotePlayerEffect(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // The remote effect lasts abilityToShowTime only. The wait below adds 0.3 s, so with
            // the defaults the callback fires after 0.8 s.
            float duration = abilityToShowTime;

            SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericCardEffect, 0.1f, 0, duration);

            yield return new WaitForSeconds(abilityToShowTime + 0.3f);

            onFinished();
        }
    }
}
