/*
 * Drives a freeze effect's animator through start and end triggers and reports completion through
 * callbacks. The start callback runs when the animator state named by startTrigger finishes. The
 * end callback runs after the fixed timeBeforeEndFinish delay instead of waiting on a state.
 * Despawning resets both triggers so a pending one does not fire on the next use.
 */
using System;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Routines;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    public class PlayFreezeEffect : MonoBehaviour, IOnDespawn
    {
        [AnimatorState]
        [SerializeField] string startTrigger;
        [SerializeField] private AudioContext onTriggerAudio; 
        [AnimatorState]
        [SerializeField] string endTrigger;
        [SerializeField] Animator animator;
        [SerializeField] private float timeBeforeEndFinish = 0.2f;

        public void TriggerStartEffect(Action onFinished)
        {
            animator.SetTrigger(startTrigger);
            // The same string is used as the trigger name and as the state name being waited on,
            // so the controller must use matching names.
            animator.WaitForStateFinish(startTrigger,onFinished);
            onTriggerAudio.Play();
        }

        public void TriggerEndEffect(Action onFinished)
        {
            animator.SetTrigger(endTrigger);
            Routine endTimer = Routine.WaitForSeconds(timeBeforeEndFinish);
            endTimer.OnFinishedEvent += onFinished;
        }

        public void OnDespawn()
        {
            animator.ResetTrigger(startTrigger);
            animator.ResetTrigger(endTrigger);
        }
    }
}
