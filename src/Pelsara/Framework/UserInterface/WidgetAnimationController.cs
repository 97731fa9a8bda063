/*
 * Shows or hides a set of child animated widgets, then calls back once the whole set is done.
 * Sequential mode chains through recursion: a widget that waits for completion is handed a
 * callback that starts the next index, and any other widget is started and the next index follows
 * at once. Parallel mode runs a coroutine that starts widgets in ascending delay order, then pads
 * the transition to a minimum total duration. One inTransition flag shared by Show and Hide blocks
 * overlapping requests.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Component that animates a list of animated widgets (widgets that support both Hide() and Show())
    /// </summary>
    public class WidgetAnimationController : AnimatedWidget
    {
        [SerializeField]
        private bool runSequentially;

        [SerializeField]
        private AnimatedWidget[] showChildElements;

        [SerializeField]
        private AnimatedWidget[] hideChildElements;

        [SerializeField]
        private WidgetAnimationData[] showAnimations;
        
        [SerializeField]
        private WidgetAnimationData[] hideAnimations;
        
        [SerializeField] 
        private float totalShowDuration = 0.5f;

        [SerializeField]
        private float totalHideDuration = 0.5f;

        private Action onCompleteCallback;

        private bool inTransition;

        private bool instant;

        public override void Show(Action onCompleteCallback)
        {
            // A request made during a transition starts nothing and gets its own callback at once.
            // The running transition keeps its original callback, so a Hide during a Show leaves
            // the widget showing.
            if (!inTransition)
            {
                inTransition = true;
                this.onCompleteCallback = onCompleteCallback;
                StartShowAnimation();
            }
            else if (onCompleteCallback != null)
            {
                onCompleteCallback.Invoke();
            }
        }


        private void StartShowAnimation()
        {
            if (runSequentially)
            {
                OpenWindowElement(0);
            }
            else
            {
                StartCoroutine(OpenAllElements());
            }
        }

        protected virtual void Awake()
        {
            // Sorting by delay lets the coroutines treat delays as ascending, and sequential mode
            // also follows this order. Array.Sort is not stable, so entries with equal delays may
            // swap places.
            Array.Sort(showAnimations);
            Array.Sort(hideAnimations);
        }

        protected virtual void OnDisable()
        {
            // Resets the flag so a transition cut off by disabling does not leave the controller
            // refusing every later Show and Hide.
            inTransition = false;
        }

        private IEnumerator OpenAllElements()
        {
            // waited holds the time passed since the start, so each wait covers only the gap to
            // the next delay. With delays 0, 0.2 and 0.5 and a total of 0.8: the first widget
            // starts at once, the next after 0.2, the last after a further 0.3, and a final wait
            // of 0.3 follows.
            var waited = 0f;
            for (var i = 0; i < showAnimations.Length; i++)
            {
                var delay = showAnimations[i].delay;
                if (delay > waited)
                {
                    yield return new WaitForSeconds(delay - waited);
                    waited = delay;
                }
                // Parallel mode ignores WaitForCompletion, so widgets are started without any
                // callback.
                showAnimations[i].widget.Show();
            }
            
            //If not waiting for total duration
            if (totalShowDuration > waited)
            {
                yield return new WaitForSeconds(totalShowDuration - waited);
            }

            InvokeOnCompleteCallback();
        }
        
        private void OpenWindowElement(int index)
        {
            if (index < showAnimations.Length)
            {
                var currentElement = showAnimations[index];

                var widget = currentElement.widget;
                if (widget.WaitForCompletion)
                {
                    // The lambda captures index, and the chain moves on only when this child
                    // invokes the callback. Widgets that do not wait recurse synchronously within
                    // the same call.
                    Action action = () => { OpenWindowElement(index + 1); };
                    widget.Show(action);
                }
                else
                {
                    widget.Show();
                    OpenWindowElement(index + 1);
                }
            }
            else
            {
                InvokeOnCompleteCallback();
            }
        }

        /// <inheritdoc />
        public override void Hide(bool instant, Action onCompleteCallback)
        {
            if (!inTransition)
            {
                inTransition = true;
                this.onCompleteCallback = onCompleteCallback;
                // Stored for the whole hide, because both the coroutine and the recursive chain
                // read it.
                this.instant = instant;
                StartHideAnimation();
            }
            else if (onCompleteCallback != null)
            {
                onCompleteCallback.Invoke();
            }
        }

        private void StartHideAnimation()
        {
            if (runSequentially)
            {
                HideWindowElement(0);
            }
            else if (gameObject.activeInHierarchy)
            {
                StartCoroutine(HideAllElements());
            }
            else
            {
                InvokeOnCompleteCallback();
            }
        }

        private IEnumerator HideAllElements()
        {
            var waited = 0f;
            for (var i = 0; i < hideAnimations.Length; i++)
            {
                var delay = hideAnimations[i].delay;
                // An instant hide skips every delay and the final padding, so all widgets hide in
                // one frame and the callback follows.
                if (delay > waited && !instant)
                {
                    yield return new WaitForSeconds(delay - waited);
                    waited = delay;
                }
                hideAnimations[i].widget.Hide(instant);
            }

            //If not waiting for total duration
            if (totalHideDuration > waited && !instant)
            {
                yield return new WaitForSeconds(totalHideDuration - waited);
            }

            InvokeOnCompleteCallback();
        }

        private void HideWindowElement(int index)
        {
            if (index < hideAnimations.Length)
            {
                var currentElement = hideAnimations[index];

                var widget = currentElement.widget;
                if (widget.WaitForCompletion)
                {
                    Action action = () => { HideWindowElement(index + 1); };
                    widget.Hide(instant, action);
                }
                else
                {
                    widget.Hide(instant);
                    HideWindowElement(index + 1);
                }
            }
            else
            {
                InvokeOnCompleteCallback();
            }
        }

        private void InvokeOnCompleteCallback()
        {
            // The flag is cleared before the callback runs, so the callback can start a new Show
            // or Hide.
            inTransition = false;
            if (onCompleteCallback != null)
            {
                onCompleteCallback.Invoke();
            }
        }

        /// <summary>
        /// Clamps both durations to zero or more. It also turns legacy child arrays into entries
        /// with zero delay, which overwrites any existing animation data. It forces sequential mode
        /// and then nulls the legacy arrays so the conversion runs only once.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (totalShowDuration < 0f)
            {
                totalShowDuration = 0f;
            }

            if (totalHideDuration < 0f)
            {
                totalHideDuration = 0f;
            }

            if (showChildElements != null && showChildElements.Length > 0)
            {
                showAnimations = new WidgetAnimationData[showChildElements.Length];
                for (int i = 0; i < showAnimations.Length; i++)
                {
                    showAnimations[i] = new WidgetAnimationData()
                    {
                        widget = showChildElements[i]
                    };
                }

                runSequentially = true; //If old values was set, we don't support in-parallel anymore

                showChildElements = null; //clear chid elements when we have converted them

            }

            if (hideChildElements != null && hideChildElements.Length > 0)
            {
                hideAnimations = new WidgetAnimationData[hideChildElements.Length];
                for (int i = 0; i < hideAnimations.Length; i++)
                {
                    hideAnimations[i] = new WidgetAnimationData()
                    {
                        widget = hideChildElements[i]
                    };
                }

                runSequentially = true; //If old values was set, we don't support in-parallel anymore

                hideChildElements = null; //clear chid elements when we have converted them

            }
        }

        [Serializable]
        private class WidgetAnimationData : IComparable<WidgetAnimationData>
        {
            [SerializeField]
            public AnimatedWidget widget;

            [SerializeField]
            public float delay;

            /// <inheritdoc />
            public int CompareTo(WidgetAnimationData other)
            {
                // Only the delay is compared, which gives the ascending order used by the Awake
                // sort.
                return delay.CompareTo(other.delay);
            }
        }
    }
}
