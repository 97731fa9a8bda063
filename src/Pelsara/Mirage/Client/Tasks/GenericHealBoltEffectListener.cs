/*
 * Plays a healing volley. Projectiles arc from the start position to every affected tile, and once
 * all of them land a heal impact plays on each target. After a short delay each tile shows its
 * heal amount as a popup, and after a further delay onFinished is called. Results with no affected
 * tiles, or whose heal amounts sum to zero, finish at once without visuals.
 */
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using System;
using System.Collections;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericHealBoltEffectListener : GenericEffectListener
    {
        /// <summary>
        /// Timing and shape settings set in the inspector: bolt travel limits, arc height factor,
        /// and the waits before popups and before finishing.
        /// </summary>
        [SerializeField] private float boltMinDuration = 0.5f;
        [SerializeField] private float boltSpeed = 1f;
        [SerializeField] private float boltHeight = 0.6f;
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float popUpToFinishTime = 0.2f;

        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            int totalHeal = 0;
            // Summing assumes AffectedTileData has at least as many entries as AffectedTiles.
            // Amounts can cancel out, so +2 and -2 also skip the effect.
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                totalHeal += gameResult.AffectedTileData[i].amount;
            }
            if (gameResult.AffectedTiles.Length <= 0 || totalHeal == 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 startPosition = GetStartPosition(gameResult);
            Vector3[] targetPositions = GetTargetPositions(gameResult);

            // The local named duration holds boltSpeed and is passed below as the speed argument,
            // not as a duration.
            float duration = boltSpeed;

            float minimalDuration = boltMinDuration;

            float height = boltHeight;

            // Relative height is on, so each arc is boltHeight times its distance. useSpeed gives
            // all bolts the average travel time, so the 1f duration argument is replaced.
            Routine[] boltRoutines = FireBolts(startPosition, targetPositions, VisualEffectsPoolType.HealEffectProjectile,
                                            0.5f, 0.1f, 0f, 1f, height, true, useSpeed: true, speed: duration, minDuration: minimalDuration);

            // Impacts start only after every bolt routine has finished.
            yield return new WaitForRoutines(boltRoutines);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.HealEffectAffected);
            }

            yield return new WaitForSeconds(effectToPopupTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                int heal = gameResult.AffectedTileData[i].amount;
                // A tile with a zero heal gets no popup, because ShowIconPopup skips zero amounts
                // for Heal.
                ShowIconPopup(EffectIconPoolType.Heal, targetPositions[i], heal);
            }

            yield return new WaitForSeconds(popUpToFinishTime);

            onFinished();
        }
    }
}
