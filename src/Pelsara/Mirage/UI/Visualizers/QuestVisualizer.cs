/*
 * Shows one quest in a list entry: its title, a description with its target, a progress bar, claim
 * and cancel buttons, and heroic, normal or unique styling. OnInitialize picks the active or
 * inactive layout and prepares the reward list. OnDisplay fills the widgets and attaches button
 * listeners, and OnReset clears the rewards and removes those listeners, so Reset must run between
 * two Displays. Claiming, cheating and ad-backed cancelling go through the quest service, and the
 * cancel button may appear later through a coroutine that polls once per second.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Ads.RewardVideo;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.UI.Windows;
using Pelsara.UI.Widgets.Generic;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class QuestVisualizer : DataVisualizer<QuestData>
    {
        [SerializeField]
        TextMeshProUGUI title;
        [SerializeField]
        TextMeshProUGUI description;
        [SerializeField]
        TextMeshProUGUI progressText;
        [SerializeField]
        Image progressBar;
        [SerializeField]
        Button claimButton;
        [SerializeField]
        Button cancelButton;
        [SerializeField]
        Button progressCheatButton;
        [SerializeField]
        RewardCollectionVisualizer rewardVisualizer;
        [SerializeField]
        GameObject activeObjects;
        [SerializeField]
        GameObject heroicVisuals;
        [SerializeField]
        GameObject normalVisuals;
        [SerializeField]
        GameObject uniqueVisuals;
        [SerializeField]
        GameObject inactiveObjects;
        [SerializeField]
        GameObject timerVisuals;
        [SerializeField]
        GameObject progressVisuals;
        [SerializeField]
        TimerDisplay timer;
        [SerializeField]
        RewardedVideoAdPlacement adPlacement;
        [SerializeField]
        Sprite watchAdSprite;

        ServiceReference<QuestService> questService = new ServiceReference<QuestService>();
        ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();
        ServiceReference<KongAnalyticsService> analyticsService = new ServiceReference<KongAnalyticsService>();

        protected override void OnCreate ()
        {
            base.OnCreate ();
        }

        protected override void OnDisplay ()
        {
            // The object is activated even for a missing or granted quest; the early return then
            // leaves the inactive layout chosen in OnInitialize.
            gameObject.SetActive(true);

            if(Item == null || Item.Granted)
                return;

            // Title and description are stored as keys and upper-cased before lookup; the
            // localized description receives Target as its {0} argument.
            title.text = localization.Reference.GetString(Item.Title.ToUpper());
            description.text = string.Format(localization.Reference.GetString(Item.Description.ToUpper()), Item.Target);

            // The cheat button exists only in debug builds, and only then gets a listener.
            progressCheatButton.gameObject.SetActive(Debug.isDebugBuild);
            if(progressCheatButton.IsActive())
                progressCheatButton.onClick.AddListener(OnProgressCheatClick);

            // Example: Progress 3 and Target 5 fill the bar to 0.6 with text "3 / 5" and hide the
            // claim button; at Progress 5 the bar and progress visuals hide and claim shows.
            progressBar.transform.parent.gameObject.SetActive(Item.Progress < Item.Target);
            progressText.text = string.Format("{0} / {1}", Item.Progress, Item.Target);
            progressBar.fillAmount = (float) Item.Progress / (float) Item.Target;
            progressVisuals.gameObject.SetActive(Item.Progress < Item.Target);

            claimButton.gameObject.SetActive(Item.Progress >= Item.Target);
            // Listeners are added on every display and removed in OnReset; without that Reset, a
            // second Display would run OnClaimClick twice per tap.
            claimButton.onClick.AddListener(OnClaimClick);
            claimButton.interactable = true;

            // Cancel needs a cancellable, non-unique quest and a ready rewarded video, because
            // cancelling is paid for by an ad view.
            cancelButton.gameObject.SetActive(Item.CanCancel && !Item.IsUnique && RewardedVideoManager.Instance.IsAvailable(adPlacement));
            cancelButton.onClick.AddListener(OnCancelClick);

            heroicVisuals.SetActive(Item.IsHeroic);
            normalVisuals.SetActive(!Item.IsHeroic && !Item.IsUnique);
            uniqueVisuals.SetActive(Item.IsUnique);

            timerVisuals.SetActive(false);

            rewardVisualizer.Display();

            StartCoroutine(CancelButtonRoutine());
        }

        /// <summary>
        /// Replaces the inactive layout with a countdown that ends at the current time plus the
        /// quest service's reset timespan.
        /// </summary>
        public void ShowTimer()
        {
            timerVisuals.SetActive(true);
            inactiveObjects.SetActive(false);

            timer.gameObject.SetActive(true);
            timer.Initialize(DateTime.Now.Add(questService.Reference.GetResetTimespan()));
            timer.Display();
        }
        
        protected override void OnReset ()
        {
            base.OnReset ();

            rewardVisualizer.Reset();

            claimButton.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
            progressCheatButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Polls once per second until the cancel button is active: the quest becomes eligible once
        /// it can be cancelled or the reset timespan is negative, and it still needs a non-unique
        /// quest and an available ad. While those fail, the loop keeps polling.
        /// </summary>
        IEnumerator CancelButtonRoutine()
        {
            WaitForSeconds waitTime = new WaitForSeconds(1f);

            while (!cancelButton.gameObject.activeSelf)
            {
                if(Item.CanCancel || questService.Reference.GetResetTimespan().TotalSeconds < 0)
                {
                    cancelButton.gameObject.SetActive(!Item.IsUnique && RewardedVideoManager.Instance.IsAvailable(adPlacement));
                }
                
                yield return waitTime;
            }
        }

        void OnCancelClick ()
        {
            // Asks for confirmation first; the popup's watch-ad button leads to OnWatchAd.
            InfoPopupWindow.ShowButtonOrClose(string.Empty, localization.Reference.GetString("quest-cancel-message"), new ButtonData("watch-ad-button", watchAdSprite, OnWatchAd));
        }

        void OnProgressCheatClick ()
        {
            // Local progress is also forced to the target, and Reset followed by Display rebuilds
            // the view so the claim button shows without duplicate listeners.
            questService.Reference.CheatQuest(Item);
            Item.Progress = Item.Target;

            Reset();
            Display();
        }

        void OnWatchAd()
        {
            System.Func<Promises.IPromise> rewardedVideoCallback = () => { return RewardedVideoManager.Instance.ShowRewardedVideo(adPlacement); };
            // The quest is cancelled only when the ad promise resolves; a rejection shows an ad
            // failure popup instead.
            Promises.IPromise adRoutine = rewardedVideoCallback().Then(() => { questService.Reference.CancelQuest(Item); })
            .Catch((exc) => {
                InfoPopupWindow.ShowConfirmOrClose(string.Empty, localization.Reference.GetString("ad-failure"), null);
            });

            // Analytics and the status window both track this same promise.
            analyticsService.Reference.AdStart(adRoutine, "Reward Video", "Quest Window", "Refresh Quest");
            StatusWindow.Show(adRoutine);
        }

        void OnClaimClick ()
        {
            questService.Reference.CompleteQuest(Item);
            // Disabled so a second tap cannot claim again; the next OnDisplay re-enables it.
            claimButton.interactable = false;
        }

        protected override void OnInitialize (QuestData item)
        {
            // A missing or already granted quest gets the inactive layout and no reward list.
            bool inactive = (Item == null || Item.Granted);

            activeObjects.SetActive(!inactive);
            timerVisuals.SetActive(false);
            inactiveObjects.SetActive(inactive);

            if(inactive)
                return;

            rewardVisualizer.Initialize(Item.Rewards);
        }

        void OnAdWatched()
        {
            questService.Reference.CancelQuest(Item);
        }
    }
}
