/*
 * Plays a pop-up animation on a pooled icon, optionally writing a signed number first. It returns
 * a promise that resolves after a fixed time, and Despawn hands the object back to the pool.
 */
using Pelsara.Framework.Routines;
using Pelsara.Pooling;
using Promises;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    /// <summary>
    /// A pooled icon that pops up over the board (damage, heal, destroy), with or without a number.
    /// </summary>
    public class EffectIcon : MonoBehaviour
    {
        private const string SHOW_TRIGGER = "Show";

        [SerializeField] private TextMeshPro label;
        [SerializeField] private Animator animator;
        [SerializeField] private float showDuration = 1f;

        public IPromise ShowValue(int value)
        {
            if (label != null)
            {
                // Positive values get a plus sign: 3 shows "+3", -2 shows "-2" and 0 shows "0".
                label.text = value > 0 ? "+" + value : value.ToString();
            }
            return Show();
        }

        public IPromise Show()
        {
            if (animator != null)
            {
                animator.SetTrigger(SHOW_TRIGGER);
            }

            Promise promise = new Promise();
            // Resolves after showDuration seconds, whatever the animation's own length.
            Routine.WaitForSeconds(showDuration, promise.Resolve);
            return promise;
        }

        public void Despawn()
        {
            SimplePool.Despawn(gameObject);
        }
    }
}
