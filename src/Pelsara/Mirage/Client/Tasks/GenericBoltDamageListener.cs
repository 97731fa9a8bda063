/*
 * Fires damage bolts from the start position to every affected tile and waits for all of them to
 * land. After a pause it shows damage popups, shakes any building on a hit tile and spawns hit
 * effects. The callback runs after one final delay. Every timing value is a serialized field, so
 * it can be tuned per instance.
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
    /// Animation = Damage bolts are fired from the source tile line to all the affected tiles. No individual effect are started. The whole animation is one animation.
    /// Amount = The Affected amount is shown as a popup on the affected tiles
    /// </summary>
    public class GenericBoltDamageListener : GenericEffectListener
    {
        // Variables
        [SerializeField] private float boltMinDuration = 0.5f;
        /// <summary>
        /// The values of this field and the next are passed to FireBolts as the speed and height
        /// arguments.
        /// </summary>
        [SerializeField] private float boltSpeed = 1f;
        [SerializeField] private float boltHeight = 0.6f;
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float buildingShakeDuration = 0.5f;
        [SerializeField] private float popUpToFinishTime = 0.2f;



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
            var speed = boltSpeed;
            // The value of boltMinDuration fills the last FireBolts argument.
            var heightOffset = boltMinDuration;
            var height = boltHeight;

            // Bolts start at a fixed vertical offset of 0.5 here, unlike the poison listener.
            var boltRoutines = FireBolts(startPosition, targetPositions, VisualEffectsPoolType.GenericDamageBolt,
                0.5f, 0.1f, 0f, 1f, height, true, false, true, speed, heightOffset);
            // Popups and hits wait until every bolt routine has ended.
            yield return new WaitForRoutines(boltRoutines);
            yield return new WaitForSeconds(effectToPopupTime);
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // The amount is shown as stored, with no negation, unlike the destroy bolt
                // listener.
                var damage = gameResult.AffectedTileData[i].amount;
                ShowIconPopup(EffectIconPoolType.Damage, targetPositions[i], damage);
            }

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // Only affected tiles that hold a building are shaken; every affected tile still
                // gets a hit effect.
                if (gameResult.AffectedTiles[i].Building != null)
                {
                    visualsService.Reference.GetBuildingVisuals(gameResult.AffectedTiles[i].Building).BuildingObject.AttackForDuration(
                        buildingShakeDuration);
                }

                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.GenericDamageAffected);
            }

            // Gives the popups and effects time to show before the caller continues.
            yield return new WaitForSeconds(popUpToFinishTime);
            onFinished();
        }
    }
}
