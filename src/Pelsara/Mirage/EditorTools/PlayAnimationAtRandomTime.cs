/*
 * Animator state behaviour that changes the speed of the whole Animator each time its state is
 * entered. It picks a random fast speed and a random idle speed around a base speed. A routine
 * then eases the speed to the fast value and on to the idle value, each over half a second.
 */
using Pelsara.Framework.Routines;
using System.Collections;
using UnityEngine;

namespace Pelsara.Mirage.EditorTools
{
    public class PlayAnimationAtRandomTime : StateMachineBehaviour
    {
        [SerializeField]
        float fastOffset = 0.5f;

        [SerializeField]
        float idleOffset = 0.1f;

        /// <summary>
        /// A value of -1 means no base speed has been captured yet. The speed of the first state
        /// entered is kept for every later entry handled by this behaviour instance.
        /// </summary>
        float defaultSpeed = -1.0f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (defaultSpeed == -1f)
            {
                defaultSpeed = animatorStateInfo.speed;
            }

            // Example: with `defaultSpeed` 1 and `fastOffset` 0.5, `fastSpeed` falls between 0.5
            // and 1.5. With `idleOffset` 0.1, `idleSpeed` falls between 0.9 and 1.1.
            var fastSpeed = defaultSpeed * (1f + Random.Range(-fastOffset, fastOffset));
            var idleSpeed = defaultSpeed * (1f + Random.Range(-idleOffset, idleOffset));
            Routine.Start(LerpSpeed(animator, fastSpeed, idleSpeed));
        }

        IEnumerator LerpSpeed(Animator animator, float fastSpeed, float idleSpeed)
        {
            var time = 0f;
            var duration = 0.5f;

            // The first ramp starts from whatever speed the Animator has now, not from
            // `defaultSpeed`.
            var currentSpeed = animator.speed;
            while (time < duration)
            {
                animator.speed = Mathf.Lerp(currentSpeed, fastSpeed, time / duration);
                yield return null;
                time += Time.deltaTime;
            }

            time = 0f;
            while (time < duration)
            {
                animator.speed = Mathf.Lerp(fastSpeed, idleSpeed, time / duration);
                yield return null;
                time += Time.deltaTime;
            }

            // The loops stop before the interpolation factor reaches 1, so the final speed is set
            // exactly here.
            animator.speed = idleSpeed;
        }
    }
}
