/*
 * Plays a drain link. Chains run from each affected tile other than the source toward the start
 * position. After chainsToAffectedTime, the source's own entry gets a heal impact and the others
 * get damage impacts, each with its own delay. Popups follow, showing heal for the source entry
 * and damage for the rest, then onFinished after a final wait. Results with no affected tiles
 * finish at once.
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
    public class GenericHealDamageLinkListener : GenericEffectListener
    {
        [SerializeField] private float chainsDuration = 1.0f;
        /// <summary>
        /// These three settings have no initializer, so they start at 0 unless set in the
        /// inspector: the effects follow the chains with no wait, and impacts play with no extra
        /// delay.
        /// </summary>
        [SerializeField] private float chainsToAffectedTime;
        [SerializeField] private float healEffectDelay;
        [SerializeField] private float damageEffectDelay;
        [SerializeField] private float affectedToPopupTime = 0.3f;
        [SerializeField] private float popupToFinishTime = 0.1f;

        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            if (gameResult.AffectedTiles.Length <= 0)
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

            // Entries for the source tile stay null. The routines are not awaited; timing comes
            // from the fixed waits below.
            Routine[] chainsRoutines = new Routine[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // The source tile is both ends of the link, so it gets no chain.
                if (gameResult.AffectedTiles[i] == gameResult.SourceTile)
                {
                    continue;
                }
                // Start and end are swapped against SpawnChains' parameter order, so each chain
                // runs from the affected tile back to the start position.
                chainsRoutines[i] = SpawnChains(targetPositions[i], startPosition, VisualEffectsPoolType.GenericDrainChains,
                                                                            duration: chainsDuration);
            }

            yield return new WaitForSeconds(chainsToAffectedTime);

            float delay;
            // The same source-tile test decides heal or damage for the impact here and for the
            // popup type below, so the two always agree.
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                if (gameResult.AffectedTiles[i] == gameResult.SourceTile)
                {
                    delay = healEffectDelay;
                    SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.HealEffectAffected, delay: delay);
                }
                else
                {
                    delay = damageEffectDelay;
                    SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.GenericDamageAffected, delay: delay);
                }
            }

            yield return new WaitForSeconds(affectedToPopupTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // Damage amounts are shown negated by ShowIconPopup, and zero amounts produce no
                // popup.
                EffectIconPoolType type = EffectIconPoolType.Damage;
                if (gameResult.AffectedTiles[i] == gameResult.SourceTile)
                {
                    type = EffectIconPoolType.Heal;
                }
                ShowIconPopup(type, targetPositions[i], gameResult.AffectedTileData[i].amount);
            }

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }
    }
}
