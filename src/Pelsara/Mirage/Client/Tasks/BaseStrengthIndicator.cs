/*
 * Shows a base's strength as a number label and as the height of an offset transform, both
 * animated with one DOTween sequence. Initialize records the base's starting strength as the
 * maximum and snaps the display to it. Each TileObjectStrengthChanged result for this base tweens
 * the shown value toward the new strength. The tween updates the label and moves the offset
 * between the min and max heights by the ratio of strength to maximum. The result is released once
 * the tween's duration has passed.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public sealed class BaseStrengthIndicator : TileObjectResultTask
    {
        [SerializeField]
        private TextMeshPro label;

        [SerializeField]
        private Transform offsetTransform;

        [SerializeField]
        private Transform boltTargetTransform;

        [SerializeField]
        private float minHealthOffset;

        [SerializeField]
        private float maxHealthOffset;

        private ServiceReference<IGameService> gameService;

        /// <summary>
        /// Captured once at initialize and used as the full-height reference in SetOffset.
        /// </summary>
        private int maxStrength;

        private int currentStrength;

        /// <summary>
        /// This is the value currently on screen. Tweens start from it, so an interrupted animation
        /// continues from what is displayed.
        /// </summary>
        private float animatedStrength;

        private Sequence strengthSequence;

        public Transform IndicatorPosition
        {
            get { return boltTargetTransform; }
        }

        protected override void OnInitialize()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            resultQueue.AddResultListener<TileObjectStrengthChanged>(OnStrengthChanged, IsResultForMe);

            // The cast assumes this task is only initialized with a Base tile object.
            maxStrength = ((Base) tileObject).Strength;
            // A zero duration makes the display jump straight to full strength.
            SetStrength(maxStrength, 0f);
        }

        public override void OnReset()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            resultQueue.RemoveResultListener<TileObjectStrengthChanged>(OnStrengthChanged, IsResultForMe);
        }

        private void OnStrengthChanged(TileObjectStrengthChanged gameResult, Action finishResult)
        {
            // Negative strengths are clamped, so the label never goes below 0.
            int newStrength = Mathf.Max(0, gameResult.Strength);
            float changeAmount = Mathf.Abs(currentStrength - newStrength);
            // Bigger changes animate longer. For example, going from 20 to 15 gives a change of 5
            // and a duration of 1 + 5 × 0.1 = 1.5 s.
            float duration = 1f + changeAmount * 0.1f;
            SetStrength(newStrength, duration);

            // The result finishes after the same duration as the tween, so the next result waits
            // for the number to settle.
            Routine.WaitForSeconds(this,duration,finishResult);
        }

        public Sequence SetStrength(int strength, float duration)
        {
            currentStrength = strength;

            // The previous tween is killed so two tweens never write animatedStrength at the same
            // time.
            if (strengthSequence != null)
            {
                strengthSequence.Kill();
            }

            strengthSequence = DOTween.Sequence();
            strengthSequence.Append(DOTween.To(() => animatedStrength, (x) =>
            {
                animatedStrength = x;

                SetOffset(animatedStrength);
                label.text = Mathf.RoundToInt(animatedStrength).ToString();
            }, strength, duration)).Play();

            return strengthSequence;
        }

        private void SetOffset(float strength)
        {
            Vector3 offset = offsetTransform.localPosition;
            // Mathf.Lerp clamps its factor to the 0 to 1 range. For example, with maxStrength 20
            // and strength 10 the offset sits halfway between the two heights, and strengths above
            // the maximum stay at maxHealthOffset.
            offset.y = Mathf.Lerp(minHealthOffset, maxHealthOffset, strength / maxStrength);

            offsetTransform.localPosition = offset;
        }
    }
}
