/*
 * Shows a list of rewards one at a time in a single popup window, then calls the caller's action.
 * Show fetches the shared window from the window service, stores the list and callback, and starts
 * at index 0. The OK button and the back button both go to the next reward through ShowNextReward.
 * After the last reward the window closes. OnWindowHide then resets the visualizer and runs the
 * callback.
 */
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows
{
    public class RewardPopupWindow : Window, IOnWindowHide, IOnWindowInitialized, IOnBackButtonPressed
    {
        List<Reward> rewards;
        int currentReward;
        [SerializeField] RewardVisualizer rewardVisualizer;
        Action callback;
        [SerializeField] TextButtonSubPrefab okButton;

        /// <summary>
        /// The params array is copied into a new list. The List overload stores the caller's list
        /// as given.
        /// </summary>
        public static void Show(Action callback, params Reward[] rewards)
        {
            Show(callback, new List<Reward>(rewards));
        }

        public static void Show(Action callback, List<Reward> rewards)
        {
            ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();
            RewardPopupWindow instance = windowService.Reference.GetWindow<RewardPopupWindow>();
            // The callback must be non-null, because OnWindowHide invokes it without a check.
            instance.callback = callback;
            instance.rewards = rewards;
            instance.StartDisplaySequence();
        }

        public void OnWindowInitialized(Window window)
        {
            // Registered once, at window initialization, so repeated Show calls do not stack
            // listeners.
            okButton.Instance.Button.onClick.AddListener(ShowNextReward);
        }

        private void StartDisplaySequence()
        {
            Open();
            currentReward = 0;
            // Requires at least one reward, since index 0 is read directly.
            Display(rewards[currentReward]);
        }

        private void Display(Reward reward)
        {
            // Reset runs before Initialize so the visualizer does not keep anything from the
            // previous reward.
            rewardVisualizer.Reset();
            rewardVisualizer.Initialize(reward);
            rewardVisualizer.Display();
        }

        public void ShowNextReward()
        {
            currentReward++;

            // With 3 rewards, the third press moves the index to 3, which equals Count, so the
            // window closes instead of indexing past the end.
            if (currentReward >= rewards.Count)
            {
                Close();
                return;
            }

            Display(rewards[currentReward]);
        }

        public void OnWindowHide()
        {
            rewardVisualizer.Reset();
            callback();
        }

        public void OnBackButtonPressed()
        {
            ShowNextReward();
        }
    }
}
