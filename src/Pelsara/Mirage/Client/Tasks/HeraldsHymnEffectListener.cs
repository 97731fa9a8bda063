/*
 * Plays a heal ability in four timed phases. A central effect appears on the middle affected tile,
 * heal effects appear on each tile, and heal popups then show each tile's amount. After that
 * onFinished is called, and after a final wait a command effect appears on every tile. The central
 * effect lasts the sum of all four phase times, so it covers the whole sequence. The command
 * effects play after completion has been reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Audio;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;
using Pelsara.Mirage.Graphics;

namespace Pelsara.Mirage.Client.Tasks
{
    public class HeraldsHymnEffectListener : GenericEffectListener
    {
        #region Editor variables
        [SerializeField] private float effectToHealTime = 1f;
        [SerializeField] private float healToPopupTime = 1f;
        [SerializeField] private float popupToFinishTime = 1f;
        [SerializeField] private float finishToCommandTime = 1f;
        #endregion

        #region Properties
        public override bool ShowTrigger { get { return true; } }
        #endregion

        #region Overrided methods
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        #endregion

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // This advances the result's AbilityIterator once per activation, before anything
            // plays.
            gameResult.AbilityIterator++;

            Vector3 targetPosition = Vector3.zero;
            // middle is the lower middle index. With 5 tiles it is 2; with 4 tiles it is 1, and
            // tiles 1 and 2 are the middle pair.
            int middle = Mathf.FloorToInt((gameResult.AffectedTiles.Length - 1) / 2f);

            if (gameResult.AffectedTiles.Length % 2 == 1) //OddNumberOfTiles
            {
                targetPosition = gameResult.AffectedTiles[middle].GetTileVisuals().transform.position;
            }
            else //EvenNumberOfTiles
            {
                Vector3 leftMiddle = gameResult.AffectedTiles[middle].GetTileVisuals().transform.position;
                Vector3 rightMiddle = gameResult.AffectedTiles[middle + 1].GetTileVisuals().transform.position;

                PlayerType playerType = gameResult.Player.GetPlayerType();
                Vector3 basePosition = abilityService.Reference.GetPlayerBasePosition(playerType);
                // With an even tile count, the middle tile closer to the owning player's base is
                // chosen, and a tie picks the left one.
                if (Vector3.Distance(leftMiddle, basePosition) > Vector3.Distance(rightMiddle, basePosition))
                    targetPosition = rightMiddle;
                else
                    targetPosition = leftMiddle;
            }

            // With the default values this is 1 + 1 + 1 + 1 = 4 seconds.
            float duration = effectToHealTime + healToPopupTime + popupToFinishTime + finishToCommandTime;
            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.HeraldsHymnAffected, 0.1f, 0, duration);
            yield return new WaitForSeconds(effectToHealTime);

            // The heal effects last healToPopupTime, so they end as the popups appear.
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                duration = healToPopupTime;
                SpawnEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.HealEffectAffected, 0.1f, 0, duration);
            }
            yield return new WaitForSeconds(healToPopupTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Tile tile = gameResult.AffectedTiles[i];
                // AffectedTileData is read by the same index as AffectedTiles, so the two arrays
                // must line up entry for entry.
                int amount = gameResult.AffectedTileData[i].amount;
                Vector3 position = tile.GetTileVisuals().transform.position;

                ShowIconPopup(EffectIconPoolType.Heal, position, amount);
            }

            yield return new WaitForSeconds(popupToFinishTime);

            //Finish the task
            onFinished();

            // This phase runs after onFinished, so the command effects appear finishToCommandTime
            // later without holding up the caller.
            yield return new WaitForSeconds(finishToCommandTime);
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                SpawnEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.GenericCommandAffected, 0.1f, 0, 1f);
            }
        }
    }
}
