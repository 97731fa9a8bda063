using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows.Gameplay;
using Pelsara.Pooling;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericDrawCardListener : GenericEffectListener
    {
        [SerializeField] private float abilityToShowTime = 0.5f;
        [SerializeField] private float showToDrawTime = 0.5f;
        [SerializeField] private float drawToHideTime = 0.5f;
        /// <summary>
        /// Provides the bin controller whose extract card is shown and hidden.
        /// </summary>
        private ServiceReference<PlayerCardVisualsController> playerCardVisuals;

        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // Without a card id there is nothing to draw, so the method completes immediately.
            if (string.IsNullOrEmpty(gameResult.GenericValue))
            {
                onFinished();
                return;
            }

            Routine.Start(DrawCard(gameResult, onFinished));
        }

        private IEnumerator DrawCard(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // Every player type other than RemotePlayer takes the local path.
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
            // Effect duration covers all three gaps. With the defaults that is 1.5 s.
            float duration = abilityToShowTime + showToDrawTime + drawToHideTime;

            SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericCardEffect, 0.1f, 0, duration);

            yield return new WaitForSeconds(abilityToShowTime);

            playerCardVisuals.Reference.BinController.ShowExtractCard();

            yield return new WaitForSeconds(showToDrawTime);

            // The callback fires mid-routine, so the caller moves on while this routine keeps
            // running to hide the extract card.
            onFinished();

            yield return new WaitForSeconds(drawToHideTime);

            playerCardVisuals.Reference.BinController.HideExtractCard();
        }

        private IEnumerator ShowRemotePlayerEffect(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            float duration = abilityToShowTime;

            SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericCardEffect, 0.1f, 0, duration);

            // Adds 0.3 s to the effect length. With the defaults, onFinished runs after 0.8 s.
            yield return new WaitForSeconds(abilityToShowTime + 0.3f);

            onFinished();
        }
    }
}
