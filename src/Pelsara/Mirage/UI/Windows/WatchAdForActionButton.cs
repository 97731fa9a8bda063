/*
 * Shows a rewarded video ad for a placement when clicked and runs a stored callback once the ad
 * completes. The button's GameObject is active only while RewardedVideoManager reports an ad
 * available for that placement. With selfManagedActivation the button checks this on each window
 * show and, with dynamicRefresh, every second until the window hides. Otherwise the owner decides
 * through ToggleActivation, and availability is rechecked when any rewarded video starts.
 */
using System;
using System.Collections;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Ads.RewardVideo;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
    [RequireComponent(typeof(Button))]
    public class WatchAdForActionButton : MonoBehaviour, IOnWindowHide, IOnWindowShow
        , IOnWindowInitialized
    {
        public event Action OnClickedEvent;

        [SerializeField] private RewardedVideoAdPlacement adPlacement;

        /// <summary>
        /// When false, the owning code controls visibility through ToggleActivation.
        /// </summary>
        [SerializeField] private bool selfManagedActivation = true;

        /// <summary>
        /// OnWindowShow reads dynamicRefresh only when selfManagedActivation is true.
        /// </summary>
        [HideIf("selfManagedActivation", false)]
        [SerializeField] private bool dynamicRefresh = false;

        [SerializeField] private Button button;

        private Routine refreshRoutine;

        /// <summary>
        /// Holds one callback; SetOnAdWatchedCallback replaces it rather than adding to it.
        /// </summary>
        private event Action onAdWatchedCallback;

        public void OnWindowHide()
        {
            // Stops the per-second check so it does not keep running after the window is hidden.
            if (refreshRoutine != null && refreshRoutine.Running)
            {
                refreshRoutine.Stop();
            }
        }

        private void Awake()
        {
            if (button == null)
            {
                // RequireComponent guarantees a Button on this object to fall back to.
                button = GetComponent<Button>();
            }

            button.onClick.AddListener(OnClickButton);
        }

        public void OnWindowInitialized(Window window)
        {
            RewardedVideoManager.Instance.OnRewardedVideoStarted += OnRewardedVideoStarted;
        }

        public void OnWindowShow()
        {
            if (selfManagedActivation)
            {
                UpdateAvailability();

                if (dynamicRefresh)
                {
                    refreshRoutine = Routine.Start(UpdateRewardedVideoAvailabilityEnumerator());
                }
            }
        }

        private void OnRewardedVideoStarted()
        {
            // Reacts to any rewarded video starting through the manager, not just this button's.
            if (!selfManagedActivation)
            {
                UpdateAvailability();
            }
        }

        public void SetOnAdWatchedCallback(Action targetOnWatchAdCallback)
        {
            onAdWatchedCallback = targetOnWatchAdCallback;
        }

        private void OnClickButton()
        {
            OnClickedEvent.Dispatch();
            // Any failure is reported as NotCompleted; success and failure both recheck
            // availability afterwards.
            RewardedVideoManager.Instance.ShowRewardedVideo(adPlacement)
                .Then(() => OnRewardVideoCallback(true, AdUnavailabilityReason.None))
                .Catch(exception => OnRewardVideoCallback(false, AdUnavailabilityReason.NotCompleted));
        }

        private void OnRewardVideoCallback(bool isSuccessfull, AdUnavailabilityReason feedback)
        {
            if (isSuccessfull)
            {
                onAdWatchedCallback.Dispatch();
            }

            UpdateAvailability();
        }

        private IEnumerator UpdateRewardedVideoAvailabilityEnumerator()
        {
            // The loop has no exit of its own; OnWindowHide stops it.
            while (true)
            {
                UpdateAvailability();
                yield return new WaitForSeconds(1f);
            }
        }

        private void UpdateAvailability()
        {
            // Deactivating the whole GameObject hides the button along with its children.
            gameObject.SetActive(RewardedVideoManager.Instance.IsAvailable(adPlacement));
        }

        /// <summary>
        /// False always hides the button; true shows it only if an ad is available.
        /// </summary>
        public void ToggleActivation(bool tryTurnOn)
        {
            if (tryTurnOn)
            {
                UpdateAvailability();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
            }

            // Unsubscribes from the manager singleton so it stops calling into this destroyed
            // component.
            RewardedVideoManager.Instance.OnRewardedVideoStarted -= OnRewardedVideoStarted;
        }
    }
}
