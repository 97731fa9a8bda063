/*
 * Shakes the camera when this task's tile object is damaged. The listener is added on initialize
 * and removed on reset. The result is released after a fixed 0.3 s, so play moves on while a
 * longer shake continues.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Client.Results;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public sealed class ShakeDamageTask : TileObjectResultTask
    {
        [SerializeField]
        private float shakeAmount;
        [SerializeField]
        private float shakeDuration;

        private ServiceReference<IGameService> gameService;

        private ServiceReference<CameraEffects> cameraEffects;

        protected override void OnInitialize()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            // Only damage results whose TileObject is this task's tile object trigger the shake.
            resultQueue.AddResultListener<TileObjectDamaged>(OnTileObjectDamaged, IsResultForMe);
        }

        public override void OnReset()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            resultQueue.RemoveResultListener<TileObjectDamaged>(OnTileObjectDamaged, IsResultForMe);
        }

        private void OnTileObjectDamaged(TileObjectDamaged gameResult, Action finishResult)
        {
            // Only the shake duration and strength come from the Inspector. The third argument,
            // which BaseDestroyTask fills from its vibrato settings, is fixed at 15 here.
            cameraEffects.Reference.Shake(shakeDuration, Vector3.one * shakeAmount, 15, 40f, false, true);
            
            // Hack to move on but still show us the effects after the camera has stopped shaking
            Routine.WaitForSeconds(this, 0.3f, finishResult);
        }
    }
}
