/*
 * Plays a nail bomb. A central effect spawns at the world origin, then each affected tile receives
 * one bolt per point of damage. Each bolt flies from a fixed start point and ends with a damage
 * effect and a popup of 1. The main routine waits a fixed total before the finish callback,
 * independent of how long each bolt routine runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class NailBombEffectListener : GenericEffectListener
    {
        /// <summary>
        /// Each bolt picks one of these pool types at random.
        /// </summary>
        [SerializeField] List<VisualEffectsPoolType> boltVisuals;
        [SerializeField] Vector3 boltStartPosition;
        [SerializeField] float effectToBoltTime = 0.5f;
        [SerializeField] float minBoltDuration = 0.5f;
        /// <summary>
        /// Bolt duration is interpolated between the min and max by distance; with equal defaults
        /// it is constant before the random scaling.
        /// </summary>
        [SerializeField] float maxBoltDuration = 0.5f;
        [SerializeField] float effectToPopupTime = 0.5f;
        [SerializeField] float popupToFinishTime = 0.5f;

        public override bool ShowTrigger {
            get { 
                return true; 
            }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            SpawnEffectAtPosition(Vector3.zero, VisualEffectsPoolType.NailBomb, 0.1f, 0f, 1f);

            yield return new WaitForSeconds(effectToBoltTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                var tile = gameResult.AffectedTiles[i];
                var targetPosition = visualsService.Reference.GetTileVisuals(tile).transform.position;
                // Tiles with a base aim at the position GetPlayerPositionFromTile returns instead
                // of the tile itself.
                if(tile.Base != null)
                {
                    targetPosition = GetPlayerPositionFromTile(tile);
                }

                int totalDamage = gameResult.AffectedTileData[i].amount;
                
                // Each damage point starts its own routine: 3 damage means three bolts and three
                // popups of 1.
                for (int j = 0; j < totalDamage; j++)
                {
                    Routine.Start(FireNailBolt(totalDamage, targetPosition));
                }
            }

            // This is a fixed wait, so a bolt stretched by the random factor of up to 1.5 can
            // still be running when onFinished fires.
            yield return new WaitForSeconds(maxBoltDuration + effectToPopupTime + popupToFinishTime);
            onFinished();
        }

        IEnumerator FireNailBolt(int totalDamage, Vector3 endPosition)
        {
            // The scatter radius grows with damage and caps at 0.4: 1 damage gives 0, 3 gives
            // 0.26, and 5 or more gives 0.4, in a random horizontal direction.
            endPosition += Mathf.Min(0.4f, 0.13f * (totalDamage - 1)) * GetRandomOffset();

            VisualEffectsPoolType visuals = boltVisuals.Random();
            var distance = Vector3.Distance(boltStartPosition, endPosition);
            // A distance of 0.5 or less maps to minBoltDuration and 3 or more maps to
            // maxBoltDuration, with a linear blend in between.
            var lerp = Mathf.InverseLerp(0.5f, 3f, distance);
            float duration = Mathf.Lerp(minBoltDuration, maxBoltDuration, lerp);
            // Random scaling staggers the arrival of bolts fired at the same moment.
            duration *= Random.Range(0.67f, 1.5f);
            FireBolt(boltStartPosition, endPosition, visuals, 0.5f, 0.1f, 0f, duration);

            yield return new WaitForSeconds(duration);
            SpawnEffectAtPosition(endPosition, VisualEffectsPoolType.GenericDamageAffected, 0.1f, 0f, 1f);

            yield return new WaitForSeconds(effectToPopupTime);
            ShowIconPopup(EffectIconPoolType.Damage, endPosition, 1);
        }

        Vector3 GetRandomOffset()
        {
            // The direction lies in the XZ plane with length 1; in the rare zero case, Unity's
            // normalized returns zero and the bolt is not offset.
            return new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized;
        }
    }
}
