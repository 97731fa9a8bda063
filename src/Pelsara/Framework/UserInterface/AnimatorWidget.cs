/*
 * Shows and hides a widget through an Animator by setting one bool parameter. It fires a
 * completion callback once the Animator reaches a named state. Show and the animated Hide start a
 * coroutine that checks every layer each frame for the target state. An instant Hide sets the bool
 * and fires the callback at once. Each call first stops a pending wait and fires the earlier
 * callback.
 */
using System;
using System.Collections;
using Pelsara.Framework.Animations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Widget that animates the game object through the mecanim system, try to avoid this as the mecanim system consumes a significant amount of time.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatorWidget : AnimatedWidget
    {
        /// <summary>
        /// Set true on Show and false on either Hide; the controller's transitions decide what
        /// plays.
        /// </summary>
        [SerializeField]
        [AnimatorParameter(AnimatorControllerParameterType.Bool)]
        private string isShownAnimatorParameter;

        /// <summary>
        /// Optional states to wait for; if left empty, the callback fires as soon as the parameter
        /// is set.
        /// </summary>
        [SerializeField]
        [Header("Waiting for states (optional)")]
        [AnimatorState]
        private string shownState;

        [SerializeField]
        [AnimatorState]
        private string hiddenState;

        private Animator animator;

        private Coroutine routine;

        private Action onCompleteCallback;

        protected virtual void Awake()
        {
            animator = GetComponent<Animator>();
        }

        /// <inheritdoc />
        public override void Hide(bool instant, Action onCompleteCallback)
        {
            if (routine != null)
            {
                StopCoroutine(routine);
                InvokeOnCompleteCallback();
            }

            this.onCompleteCallback = onCompleteCallback;
            if (!instant)
            {
                HideAnimated();
            }
            else
            {
                SetHiddenState();
            }
        }

        private void HideAnimated()
        {
            animator.SetBool(isShownAnimatorParameter, false);
            routine = StartCoroutine(WaitForStateRoutine(hiddenState));
        }

        private void SetHiddenState()
        {
            // Nothing waits here, so the callback fires before the Animator has actually left the
            // shown state.
            animator.SetBool(isShownAnimatorParameter, false);
            InvokeOnCompleteCallback();
        }

        /// <inheritdoc />
        public override void Show(Action onCompleteCallback)
        {
            if (routine != null)
            {
                StopCoroutine(routine);
                InvokeOnCompleteCallback();
            }

            this.onCompleteCallback = onCompleteCallback;
            animator.SetBool(isShownAnimatorParameter, true);
            routine = StartCoroutine(WaitForStateRoutine(shownState));
        }

        private IEnumerator WaitForStateRoutine(string stateName)
        {
            var ready = false;
            // An empty name skips polling, so the callback runs synchronously inside
            // StartCoroutine.
            if (!string.IsNullOrEmpty(stateName))
            {
                while (!ready)
                {
                    // A match on any layer counts; for example, the state may sit on layer 1 while
                    // layer 0 stays idle.
                    for (int i = 0; i < animator.layerCount; i++)
                    {
                        if (animator.GetCurrentAnimatorStateInfo(i).IsName(stateName))
                        {
                            ready = true;
                        }
                    }
                    
                    // Yield only when no layer matched, so the callback fires in the same frame
                    // the match is seen.
                    if(!ready)
                        yield return null;
                }
            }

            InvokeOnCompleteCallback();
        }

        private void InvokeOnCompleteCallback()
        {
            if (onCompleteCallback != null)
            {
                // Clearing first lets the callback start a new Show or Hide without its new
                // callback being wiped.
                var callback = onCompleteCallback;
                onCompleteCallback = null;
                callback.Invoke();
            }
        }
    }
}
