/*
 * Window that plays a ProgressReward. Each reward goes to the GUI registered for its RewardType,
 * which is set up, shown and hidden in turn. A skip button cuts the current show routine short,
 * but the GUI's hide routine still runs. When the list ends the window closes and, if asked,
 * reopens the window that had focus before.
 */
using System.Collections;
using System.Linq;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Promises;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
    public class RewardDisplayWindow : Window, IOnBackButtonPressed
    {
        /// <summary>
        /// Indexed by the integer value of RewardType, so array order must follow the enum.
        /// </summary>
        [SerializeField, EnumAsIndex(typeof(RewardType))]
        private BaseRewardGUI[] rewardGuis = null;
        [SerializeField]
        private ContinueInput continueButton = null;
        [SerializeField]
        private TextButtonSubPrefab upgradeButton = null;
        [SerializeField]
        private TextButtonSubPrefab skipButton = null;
        [SerializeField]
        private TextMeshPro[] newLabels = null;

        private IWindow previousWindow = null;
        private ServiceReference<ICardConfigManager> cardConfigService = new ServiceReference<ICardConfigManager>();
        private bool displayingReward = false;

        public IPromise Show(ProgressReward progressReward)
        {
            // Both buttons start hidden for each new display.
            upgradeButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(false);

            return Promise.Routine(DisplayRewardsEnumerator(progressReward));
        }

        private IEnumerator DisplayRewardsEnumerator(ProgressReward progressReward)
        {
            // The focused window is captured before Open replaces it, so it can be restored at the
            // end.
            previousWindow = windowService.Reference.FocussedWindow;

            yield return null;
            Open();

            displayingReward = true;
            bool skipped = false;

            skipButton.gameObject.SetActive(false);
            // The flag is never reset during this display. After one press, every later reward's
            // show routine is also ended on its first check.
            skipButton.Instance.Button.onClick.AddListener(() =>
            {
                skipped = true;
                skipButton.gameObject.SetActive(false);
            });

            BaseRewardGUI oldRewardGUI = null;
            BaseRewardGUI newRewardGUI = null;

            for (var i = 0; i < progressReward.Rewards.Count; i++)
            {
                var reward = progressReward.Rewards[i];
                oldRewardGUI = newRewardGUI;

                newRewardGUI = GetDisplayForRewardType(reward.RewardType);

                // Consecutive rewards of the same type reuse the active GUI without toggling it.
                if (newRewardGUI != oldRewardGUI)
                {
                    if (oldRewardGUI != null)
                    {
                        oldRewardGUI.gameObject.SetActive(false);
                    }

                    newRewardGUI.gameObject.SetActive(true);
                }

                newRewardGUI.Setup(reward);

                var routine = Routine.Start(newRewardGUI.ShowEnumerator());

                while (!routine.Ended && !skipped)
                {
                    yield return null;
                }

                if (!routine.Ended)
                {
                    // A routine stopped by the skip is killed, so it does not keep running
                    // alongside the hide routine.
                    routine.Kill();
                }

                // Only on the last reward, an analytics event is sent when the list holds a
                // victory and a rank reward with a positive Amount.
                if (i >= progressReward.Rewards.Count - 1)
                {
                    if (progressReward.Rewards.Any(r => r.RewardType == RewardType.Victory))
                    {
                        if (progressReward.Rewards.Any(r => r.RewardType == RewardType.Rank && r.Amount > 0))
                        {
                            KongregateAPI.GetAPI().Analytics.AddEvent("swrve.rewards_end", new System.Collections.Generic.Dictionary<string, object>());
                        }
                    }
                }

                // Runs even after a skip, so each GUI's hide must cope with a show that stopped
                // part-way.
                yield return newRewardGUI.HideEnumerator();
            }

            if (newRewardGUI != null)
            {
                newRewardGUI.gameObject.SetActive(false);
            }

            // Removing the skip listener keeps the next Show from adding a second handler next to
            // a stale one.
            skipButton.Instance.Button.onClick.RemoveAllListeners();
            displayingReward = false;

            Close();

            if (progressReward.ReturnToPreviousScreen)
            {
                windowService.Reference.Open(previousWindow);
            }
        }

        private BaseRewardGUI GetDisplayForRewardType(RewardType rewardType)
        {
            var rewardTypeValue = (int)rewardType;

            // Out-of-range values return null instead of throwing.
            if (!rewardGuis.IsIndexWithinBounds(rewardTypeValue))
            {
                return null;
            }

            return rewardGuis[rewardTypeValue];
        }

        public void OnBackButtonPressed()
        {

        }
    }
}
