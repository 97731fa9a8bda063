/*
 * Plays the brute hero's ability as a volley of bolts from the hero's tile, one bolt per
 * GenericAmount of damage each affected tile took. ShowEffect turns every affected tile into
 * repeated target positions, reorders them and nudges back-to-back repeats apart. It then launches
 * one FireBoltRoutine per position on a fixed cadence while the hero pawn loops its ability
 * animation. Each FireBoltRoutine runs on its own, and ShowEffect times its final waits so
 * onFinished comes popupToFinishTime after the last popup.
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
    public class BruteHeroAbilityEffectListener : GenericEffectListener
    {
        [SerializeField]
        private float boltDuration = 1f;

        [SerializeField]
        private float timeBetweenBolts = 0.2f;

        [SerializeField]
        private float effectToPopupTime = 0.3f;

        [SerializeField]
        private float popupToFinishTime = 0.5f;

        [SerializeField]
        private float boltToAnimationEndTime = 0.3f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles nothing is shown and the caller is released at once.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            var heroPawn = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero).SpawnedPawn;
            heroPawn.StartAbilityLoop(2);

            var damagePerBolt = gameResult.GenericAmount;
            var startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            var positions = new List<Vector3>();

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                var pos = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;

                // A tile holding a base is aimed at the player position returned for that tile
                // instead of the tile's centre.
                if (gameResult.AffectedTiles[i].Base != null)
                {
                    pos = GetPlayerPositionFromTile(gameResult.AffectedTiles[i]);
                }

                var totalDamage = gameResult.AffectedTileData[i].amount;
                // Integer division drops any remainder: 7 damage at 3 per bolt gives 2 bolts, and
                // damage below damagePerBolt gives none.
                var numberOfBolts = totalDamage / damagePerBolt;

                for (int j = 0; j < numberOfBolts; j++)
                {
                    positions.Add(pos);
                }
            }

            // Reordering mixes bolts for different tiles so one tile is not hit run after run.
            positions.Shuffle();

            for (int i = 0; i < positions.Count; i++)
            {
                var pos = positions[i];

                // Try to remove consecutive tile positions
                if (i > 0 && positions[i-1] == pos)
                {
                    // A random XZ direction scaled to 0.1–0.3 units puts a repeat beside the
                    // previous bolt; the check reads the stored, unjittered entry, so any two
                    // adjacent entries for the same tile match.
                    var random = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
                    pos += UnityEngine.Random.Range(0.1f, 0.3f) * random.normalized;
                }

                Routine.Start(FireBoltRoutine(startPosition, pos, damagePerBolt));

                if (i == positions.Count - 1)
                {
                    // The wait after the last bolt is split: the loop ends boltToAnimationEndTime
                    // after launch, and the rest brings the total to boltDuration +
                    // effectToPopupTime, when that bolt's popup shows; with defaults that is 0.3 s
                    // then 1.0 s.
                    yield return new WaitForSeconds(boltToAnimationEndTime);
                    heroPawn.EndAbilityLoop(2);
                    yield return new WaitForSeconds(boltDuration + effectToPopupTime - boltToAnimationEndTime);
                }
                else
                {
                    yield return new WaitForSeconds(timeBetweenBolts);
                }
            }

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }

        /// <summary>
        /// Each bolt flies for boltDuration, the impact effect spawns at its end point, and the
        /// damagePerBolt popup follows effectToPopupTime later.
        /// </summary>
        private IEnumerator FireBoltRoutine(Vector3 startPosition, Vector3 endPosition, int damagePerBolt)
        {
            var flightTime = boltDuration;

            FireBolt(startPosition, endPosition, VisualEffectsPoolType.BruteHeroBolt, 0.5f, 0.1f, 0f, flightTime, 2f, false, false, false);

            yield return new WaitForSeconds(boltDuration);

            SpawnEffectAtPosition(endPosition, VisualEffectsPoolType.BruteHeroAffected, 0.1f, 0f);

            yield return new WaitForSeconds(effectToPopupTime);

            ShowIconPopup(EffectIconPoolType.Damage, endPosition, damagePerBolt);
        }
    }
}
