/*
 * On each spawn, tweens the scaler's local X position out to scaleRange.y over scaleTime using
 * DOTween. After totalTime minus scaleTime, it tweens the position back to scaleRange.x over the
 * same time, so the whole cycle lasts totalTime.
 */
namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    using DG.Tweening;
    using Pelsara.Framework.Routines;
    using Pelsara.Pooling;
    using UnityEngine;

    /// <summary>
    /// Handles the mana particle effect scale on the player pawn.
    /// </summary>
    public class ManaScaler : MonoBehaviour, IOnSpawn
    {
        [SerializeField]
        private Transform scaler;

        [SerializeField]
        private float scaleTime;

        [SerializeField]
        private float totalTime;

        [SerializeField]
        private Vector2 scaleRange;

        public void OnSpawn()
        {
            // Resetting the position first makes a reused pooled instance start from the origin.
            scaler.transform.localPosition = Vector3.zero;
            UpScale();
            // For example, with a scaleTime of 0.2 and a totalTime of 1, the move back starts at
            // 0.8 s and ends at 1 s.
            Routine.WaitForSeconds(totalTime - scaleTime, DownScale);
        }

        private void UpScale()
        {
            scaler.transform.DOLocalMoveX(scaleRange.y, scaleTime);
        }

        private void DownScale()
        {
            scaler.transform.DOLocalMoveX(scaleRange.x, scaleTime);
        }
    }
}
