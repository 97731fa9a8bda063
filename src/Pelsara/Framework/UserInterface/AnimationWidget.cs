/*
 * Plays one legacy Animation clip forward to show the widget or backward to hide it, then fires a
 * completion callback. Show and the animated Hide set the clip's speed and start time and start a
 * coroutine that waits the clip's length. An instant Hide poses the first frame instead. Each call
 * first stops a pending wait and fires the earlier callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Animation widget that supports the traditional Unity animation
    /// </summary>
    public class AnimationWidget : AnimatedWidget
    {
        [SerializeField]
        private Animation animation;

        [SerializeField]
        private AnimationClip clip;

        private Coroutine routine;

        private Action onCompleteCallback;

        /// <inheritdoc />
        public override void Hide(bool instant, Action onCompleteCallback)
        {
            // Fire the superseded callback so its caller still hears back before the new callback
            // replaces it.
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
            var animationState = animation[clip.name];

            // Speed -1 starting from the end plays the clip backward, so hiding reverses the show;
            // for example, a 0.5 s clip runs from 0.5 back to 0.
            animationState.speed = -1f;
            animationState.time = animationState.length;

            animation.Play();

            routine = StartCoroutine(AnimationRoutine(animationState.length));
        }

        private void SetHiddenState()
        {
            var animationState = animation[clip.name];
            // Enabling the state only for Sample poses the object at the clip's first frame
            // without leaving the clip playing.
            animationState.time = 0f;
            animationState.enabled = true;
            animation.Sample();
            animationState.enabled = false;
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
            var animationState = animation[clip.name];

            animationState.speed = 1f;
            animationState.time = 0f;

            animation.Play();

            routine = StartCoroutine(AnimationRoutine(animationState.length));
        }

        private IEnumerator AnimationRoutine(float time)
        {
            yield return new WaitForSeconds(time);
            InvokeOnCompleteCallback();
        }

        private void InvokeOnCompleteCallback()
        {
            if (onCompleteCallback != null)
            {
                // Clearing the field before invoking lets the callback start a new Show or Hide
                // without its own new callback being wiped.
                var callback = onCompleteCallback;
                onCompleteCallback = null;
                callback.Invoke();
            }
        }
    }
}
