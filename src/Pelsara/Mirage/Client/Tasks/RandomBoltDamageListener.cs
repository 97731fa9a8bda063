/*
 * Shows damage split into bolts. Each affected tile gets totalDamage / GenericAmount bolts, aimed
 * at the tile, or at the player position for that tile when the tile holds a base. The targets are
 * collected into one list, shuffled and fired one after another from a common start. Each bolt
 * plays an impact effect and a popup showing the per-bolt damage. onFinished is called after the
 * last bolt's flight and popup delay, plus popupToFinishTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Board;
using Pelsara.Framework.Routines;
using Pelsara.Pooling;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.Graphics;
using DG.Tweening;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Framework.Audio;
using Pelsara.Mirage.UI.Windows.Gameplay;
using UnityEngine.UI;
using AnimatorExtensions = Pelsara.Framework.Animations.AnimatorExtensions;
using Pelsara.Framework.Time;
using Pelsara.Mirage.Audio;

namespace Pelsara.Mirage.Client.Tasks
{
    public class RandomBoltDamageListener : GenericEffectListener
    {
        #region Editor variables
        [SerializeField] private float boltDuration = 1.0f;
        [SerializeField] private float timeBetweenBolts = 0.2f;
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float popupToFinishTime = 0.5f;
        #endregion

        #region Properties
        public override bool ShowTrigger { get { return true; } }
        #endregion

        #region Overrided methods
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles, completion is reported at once and no routine starts.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        #endregion

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            int damagePerBolt = gameResult.GenericAmount;

            Vector3 startPosition = GetStartPosition(gameResult);
            List<Vector3> positions = new List<Vector3>();

            //Place Target On Position
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Vector3 pos = gameResult.AffectedTiles[i].GetTileVisuals().transform.position;

                if (gameResult.AffectedTiles[i].Base != null)
                {
                    pos = GetPlayerPositionFromTile(gameResult.AffectedTiles[i]);
                }

                int totalDamage = gameResult.AffectedTileData[i].amount;
                // Integer division drops any remainder. For example, 7 damage at 3 per bolt gives
                // 2 bolts, and their popups show 3 each, 6 in total.
                int numberOfBolts = totalDamage / damagePerBolt;

                for (int j = 0; j < numberOfBolts; j++)
                {
                    positions.Add(pos);
                }
            }

            positions.Shuffle();

            for (int i = 0; i < positions.Count; i++)
            {
                Vector3 pos = positions[i];

                // A target equal to the previous entry is moved 0.1–0.3 units in a random
                // horizontal direction. Only the immediately preceding entry is compared, and the
                // list itself is not changed.
                if (i > 0 && positions[i - 1] == pos)
                {
                    Vector3 random = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
                    pos += UnityEngine.Random.Range(0.1f, 0.3f) * random.normalized;
                }

                // Each bolt runs in its own routine, so bolts overlap in flight; this loop only
                // paces their launches.
                Routine.Start(FireBoltRoutine(startPosition, pos, damagePerBolt));

                // The last wait covers the final bolt's flight and popup delay, 1.0 + 0.3 = 1.3
                // seconds with the default values, so onFinished comes 0.5 seconds after the last
                // popup.
                if (i == positions.Count - 1)
                    yield return new WaitForSeconds(boltDuration + effectToPopupTime);
                else
                    yield return new WaitForSeconds(timeBetweenBolts);
            }

            yield return new WaitForSeconds(popupToFinishTime);

            //Finish the task
            onFinished();
        }

        /// <summary>
        /// Each bolt flies for boltDuration, then plays its impact effect, then shows the
        /// damagePerBolt popup after effectToPopupTime.
        /// </summary>
        private IEnumerator FireBoltRoutine(Vector3 startPosition, Vector3 endPosition, int damagePerBolt)
        {
            float duration = boltDuration;

            FireBolt(startPosition, endPosition, VisualEffectsPoolType.GenericDamageBolt, 0.5f, 0.1f, 0f, duration);
            yield return new WaitForSeconds(boltDuration);

            //Effect at target position
            SpawnEffectAtPosition(endPosition, VisualEffectsPoolType.GenericDamageAffected, 0.1f, 0, 1f);
            yield return new WaitForSeconds(effectToPopupTime);

            //Floating Icon
            ShowIconPopup(EffectIconPoolType.Damage, endPosition, damagePerBolt);
        }
    }
}
