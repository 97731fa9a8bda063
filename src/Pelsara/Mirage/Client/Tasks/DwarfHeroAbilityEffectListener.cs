/*
 * Plays the dwarf hero's ability as a heal at the player position for the source tile.
 * OnResultActivated finishes at once when there is no affected tile. Otherwise ShowEffect triggers
 * the ability animation, spawns the base effect after animationToEffectTime, shows a heal popup of
 * AffectedTileDataAmount after effectToPopupTime, and calls onFinished after popupToFinishTime,
 * 1.5 s in all with defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Audio;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;

using DG.Tweening;

namespace Pelsara.Mirage.Client.Tasks
{
    public class DwarfHeroAbilityEffectListener : GenericEffectListener
    {
        [SerializeField]
        private float animationToEffectTime = 0.5f;

        [SerializeField]
        private float effectToPopupTime = 0.5f;

        [SerializeField]
        private float popupToFinishTime = 0.5f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            if (gameResult.AffectedTile == null)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            TriggerHeroAbilityAnimation(gameResult.SourceTile);

            yield return new WaitForSeconds(animationToEffectTime);

            // The effect and the popup share the position taken from the source tile, not from the
            // affected tile.
            var position = GetPlayerPositionFromTile(gameResult.SourceTile);

            SpawnEffectAtPosition(position, VisualEffectsPoolType.DwarfHeroBaseEffect, 0.1f, 0f);

            yield return new WaitForSeconds(effectToPopupTime);

            ShowIconPopup(EffectIconPoolType.Heal, position, gameResult.AffectedTileDataAmount);

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }
    }
}
