/*
 * Fires poison bolts from the start position to every affected tile, then shows hit effects,
 * optional damage popups and poison status markers. When the source tile holds a building, its
 * ability animation plays first and the bolts start higher. Popups appear only when the summed
 * amount is positive. Status markers appear only on tiles whose strength stays above zero after
 * the amount is taken off. Each phase is separated by a serialized delay.
 */
using System;
using System.Collections;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    /// <summary>
    /// Ability trigger = Damage
    /// Animation = Poison bolts are fired from the source tile line to all the affected tiles. No individual effect are started. The whole animation is one animation.
    /// Amount = The Affected amount is shown as a popup on the affected tiles
    /// </summary>
    public class GenericBoltPoisonListener : GenericEffectListener
    {
        // Variables
        [SerializeField] private float boltMinDuration = 0.5f;
        [SerializeField] private float boltSpeed = 1f;
        [SerializeField] private float boltHeight = 0.6f;
        /// <summary>
        /// Vertical start offset used only when the source tile holds a building; otherwise it is
        /// 0.
        /// </summary>
        [SerializeField] private float buildingBoltStartHeight = 1f;
        /// <summary>
        /// Time between starting the building animation and firing the bolts.
        /// </summary>
        [SerializeField] private float buildingAnimationToEffect = 0.5f;
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float popupTimeToStatusEffectTime = 0.2f;
        [SerializeField] private float statusEffectToFinishTime = 0.2f;



        // Properties
        public override bool ShowTrigger => true;



        // Public methods
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }
            Routine.Start(ShowEffect(gameResult, onFinished));
        }



        // Private methods
        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 startPosition = GetStartPosition(gameResult);

            // Start bolt effect
            var targetPositions = GetTargetPositions(gameResult);

            var startVerticalOffset = 0f;
            // The building animation must begin before the bolts, and the wait lets it play out
            // first.
            if (gameResult.SourceTile.Building != null)
            {
                startVerticalOffset = buildingBoltStartHeight;
                TriggerBuildingAbilityAnimation(gameResult.SourceTile);
                yield return new WaitForSeconds(buildingAnimationToEffect);
            }

            var speed = boltSpeed;
            var heightOffset = boltMinDuration;
            var boltRoutines = FireBolts(startPosition, targetPositions, VisualEffectsPoolType.GenericPoisonBolt,
                startVerticalOffset, 0.1f, 0f, 1f, boltHeight, true, false, true, speed, heightOffset);
            yield return new WaitForRoutines(boltRoutines);

            // Summed only to decide whether popups are worth showing.
            var totalAmount = 0;
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.GenericPoisonAffected);
                totalAmount += gameResult.AffectedTileData[i].amount;
            }

            // For example, amounts 2 and 0 give 2, so both tiles get a popup; amounts 0 and 0 give
            // 0, which skips both the popups and their delay.
            if (totalAmount > 0)
            {
                yield return new WaitForSeconds(effectToPopupTime);

                for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
                {
                    ShowIconPopup(EffectIconPoolType.Damage, targetPositions[i], gameResult.AffectedTileData[i].amount);
                }
            }

            // This delay runs whether or not popups were shown.
            yield return new WaitForSeconds(popupTimeToStatusEffectTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                var damageAmount = gameResult.AffectedTileData[i].amount;
                // A tile whose strength would reach zero gets no status marker; for example,
                // strength 3 and amount 3 give 0 and are skipped, while strength 5 and amount 2
                // give 3 and get the marker.
                if (gameResult.AffectedTiles[i].TileObject.Strength - damageAmount <= 0)
                {
                    continue;
                }

                SpawnStatusEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.GenericPoisonStatusEffect);
            }

            // Lets the status markers appear before the caller continues.
            yield return new WaitForSeconds(statusEffectToFinishTime);
            onFinished();
        }
    }
}
