/*
 * Plays the destruction of a player's base when the game ends. On initialize it listens for
 * GameEnded results, filtered by IsResultForBase, and OnReset removes that listener. The handler
 * starts one coroutine with these steps: open all gates and wait 1 s; play the destroy animation
 * with a small camera shake at once and a bigger one bigShakeStartTime later, plus an optional
 * sound; wait 2 s, close the gates and wait 2.5 s. onFinished is hooked to that routine's end, so
 * the result stays pending for about 5.5 s.
 */
using System;
using System.Collections;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.StateMachine.Game;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class BaseDestroyTask : TileObjectResultTask
    {
        private ServiceReference<VisualsManager> visualsManager;
        private ServiceReference<IGameService> gameService;
        private ServiceReference<GameStateMachine> gameStateMachine;
        private ServiceReference<IAudioService> audioManager;
        private ServiceReference<CameraEffects> cameraEffects;

        [SerializeField]
        private AudioContext audioContext;
        
        [SerializeField]
        private float smallShakeStrength = 0.3f;
        [SerializeField]
        private float smallShakeDuration = 1f;
        [SerializeField]
        private int smallShakeVibrato = 30;
        [SerializeField]
        private float bigShakeStartTime = 0.2f;
        [SerializeField]
        private float bigShakeStrength = 0.3f;
        [SerializeField]
        private float bigShakeDuration = 1f;
        [SerializeField]
        private int bigShakeVibrato = 45;

        protected override void OnInitialize()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            // The filter means only bases whose controller is not the winning player run the
            // destruction animation.
            resultQueue.AddResultListener<GameEnded>(OnTileObjectDestroyed, IsResultForBase);
        }

        public override void OnReset()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            resultQueue.RemoveResultListener<GameEnded>(OnTileObjectDestroyed);
        }

        private void OnTileObjectDestroyed(GameEnded gameResult, Action onFinished)
        {
            Routine routine = Routine.Start(DestroyAnimationEnumerator());
            // onFinished fires only when the whole coroutine ends, including the final 2.5 s wait,
            // so the game-end flow resumes after the full animation.
            routine.OnFinishedEvent += onFinished;
        }

        private IEnumerator DestroyAnimationEnumerator()
        {
            // The base's visuals must sit on the same GameObject as this task.
            BaseVisuals baseVisuals = GetComponent<BaseVisuals>();
            baseVisuals.ActivateAllGates();
            
            yield return new WaitForSeconds(1f);
            
            baseVisuals.DestroyAnimation();
            cameraEffects.Reference.Shake(smallShakeDuration, Vector3.one * smallShakeStrength, smallShakeVibrato, 40f);

            // This delay is not yielded, so the big shake overlaps the small one. With the
            // defaults it starts 0.2 s into the 1 s small shake.
            Routine.WaitForSeconds(bigShakeStartTime,
                () => cameraEffects.Reference.Shake(bigShakeDuration, Vector3.one * bigShakeStrength, bigShakeVibrato, 40f, false,true));
            
            
            // The sound is skipped when no clip is assigned in the Inspector.
            if (audioContext.Clip != null)
            {
                audioManager.Reference.PlaySound(audioContext);
            }

            yield return new WaitForSeconds(2f);

            baseVisuals.DeactivateAllGates();

            // The gates are already closed here; this wait only holds the result open a little
            // longer before onFinished.
            yield return new WaitForSeconds(2.5f);
        }

        protected bool IsResultForBase(GameEnded gameResult)
        {
            // Compares controllers by reference, so every base not owned by the winning player
            // counts as destroyed.
            return gameResult.WinningPlayer != tileObject.Controller;
        }
    }
}
