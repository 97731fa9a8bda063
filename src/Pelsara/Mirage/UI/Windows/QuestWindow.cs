/*
 * Lists quests in a layout, picks the slot that shows the reset timer, and asks the quest service
 * for fresh quests when the reset countdown runs out. Quest data changes re-run Populate through a
 * subscription made at init. Quest reward callbacks are registered on show and removed on hide,
 * and each one shows a reward display. In debug builds the countdown also appears as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.TweakPanel;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
	using Framework;

	using Pelsara.Mirage.UI.Windows.RewardDisplay;

	using Promises;

	[TweakableClass("General")]
	public class QuestWindow : Window, IOnWindowHide, IOnWindowShow, IOnWindowInitialized, IOnBackButtonPressed
	{
		private readonly ServiceReference<QuestService> questService;
		private readonly ServiceReference<MultiplayerService> multiplayerService;

		[SerializeField]
		private LayoutGroup questLayout = null;

		[SerializeField]
		private GameObject questUI = null;

		[SerializeField]
		private Text timerText = null;

		[SerializeField]
		private TextButtonSubPrefab backButton = null;

		[Tooltip("IDs that should prevent the timer from showing")]

		[SerializeField]
		private string[] timerFilterIDs = null;

		private TimeSpan resetTimer;
		private bool isRefreshing = false;

		public void OnWindowInitialized(Window window)
		{
			// The back action updates the local quest count before leaving for the main menu, and
			// the back key reuses this action.
			backButton.Instance.Button.onClick.AddListener(() =>
			{
				questService.Reference.UpdateLocalQuestCount();
				windowService.Reference.Open(WindowID.MainMenuWindow);
			});

			questService.Reference.QuestDataUpdated += OnDataUpdated;
		}

		public void OnWindowShow()
		{
			Populate();

			timerText.gameObject.SetActive(false);
			multiplayerService.Reference.GetListener<QuestRewardListener>().AddCallback(OnReceiveRewards);


			questService.Reference.UpdateLocalQuestCount();
		}

		private void OnReceiveRewards(UserDataUpdate obj)
		{
			new ProgressReward(obj.Rewards).Show();
		}

		public void OnWindowHide()
		{
			multiplayerService.Reference.GetListener<QuestRewardListener>().RemoveCallback(OnReceiveRewards);
		}

		private void Populate()
		{
			List<QuestVisualizer> questVisualizers = questLayout.Populate<QuestData, QuestVisualizer>(questService.Reference.GetOrderedQuests(), questUI);
			resetTimer = questService.Reference.GetResetTimespan();

			// Scans in order and stops at the first decisive entry. An ungranted quest whose title
			// is in timerFilterIDs ends the scan with no timer, and an empty or granted slot gets
			// the timer. For [ungranted, granted] the second slot gets the timer; if the first
			// quest is filtered, no slot does.
			for (int index = 0; index < questVisualizers.Count; index++)
			{
				if (questVisualizers[index].Item != null && !questVisualizers[index].Item.Granted &&
					timerFilterIDs.Contains(questVisualizers[index].Item.Title))
				{
					break;
				}

				if (questVisualizers[index].Item == null || questVisualizers[index].Item.Granted)
				{
					questVisualizers[index].ShowTimer();
					break;
				}
			}
		}

		private void OnDataUpdated()
		{
			Populate();
		}


		private void Update()
		{
			resetTimer = questService.Reference.GetResetTimespan();

			if (Debug.isDebugBuild)
			{
				timerText.gameObject.SetActive(resetTimer.TotalSeconds > 0);
				timerText.text = $"Quest refresh: {resetTimer.Hours:00}:{resetTimer.Minutes:00}:{resetTimer.Seconds:00}";
			}

			// isRefreshing stops a new request on every frame while one is pending. It resets when
			// the promise resolves or fails, so a timer still at zero after a failure triggers
			// another request on the next frame.
			if (resetTimer.TotalSeconds <= 0 && !isRefreshing)
			{
				isRefreshing = true;
				IPromise<List<QuestDataUpdate>> promise = questService.Reference.RefreshQuests().Then(_ =>
				{
					isRefreshing = false;
				});

				promise.Catch(_ =>
				{
					isRefreshing = false;
				});

				StatusWindow.Show(promise);
			}
		}

		[TweakAction]
		public void FakeRewardQuest0()
		{
			QuestData firstQuest = questService.Reference.Quests.FirstOrDefault();
			ProgressReward reward = new ProgressReward(firstQuest.Rewards);
			reward.Show();
		}

		public void OnBackButtonPressed() {
			backButton.Instance.Button.onClick.Invoke();
		}
	}
}
