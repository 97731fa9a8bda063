/*
 * Shows a popup that lists rank rewards from the ranking service, with a countdown to the rank
 * reset. Each show plays an entry animation, fills the list and subscribes to the reset event,
 * which scrolls the list back to the top and refills it; hiding unsubscribes.
 */
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer.Ranking;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.UI.Widgets.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Pelsara.Mirage.UI.Windows
{
	public class RankRewardsPopupWindow : Window, IOnWindowHide, IOnWindowShow, IOnWindowInitialized
	{
		[SerializeField]
		private Button backButton = null;

		[SerializeField]
		private LayoutGroup layoutGroup = null;

		[SerializeField]
		private RankRewardVisualizer rewardVisualizer = null;

		[SerializeField]
		private TimerDisplay timerDisplay = null;

		private readonly ServiceReference<IRankingService> rankingService;
		private readonly ServiceReference<Multiplayer.UserDataService> userDataService;

		public void OnWindowInitialized(Window window)
		{
			backButton.onClick.AddListener(OnBackButtonClicked);
		}


		private void OnBackButtonClicked()
		{
			Close();
		}

		
		public void OnWindowShow()
		{
			Display();
			layoutGroup.Populate<KeyValuePair<int, RewardCollection>, RankRewardVisualizer>(rankingService.Reference.GetRewardList(), rewardVisualizer.gameObject);
			timerDisplay.Initialize(rankingService.Reference.ResetTime);

			rankingService.Reference.OnRankResetEvent += Reset;
		}

		
		public void OnWindowHide()
		{
			rankingService.Reference.OnRankResetEvent -= Reset;
		}


		private void Reset()
		{
			RectTransform rt = layoutGroup.GetComponent<RectTransform>();
			// The duration grows with distance: a list at local y 1000 returns to 0 in 0.5 s.
			rt.DOLocalMoveY(0, rt.localPosition.y / 2000);
			
			layoutGroup.Populate<KeyValuePair<int, RewardCollection>, RankRewardVisualizer>(rankingService.Reference.GetRewardList(), rewardVisualizer.gameObject);
		}


		private void Display()
		{
			RectTransform rt = GetComponent<RectTransform>();
			
			// From() makes these entry tweens start 5 units lower and at zero scale and end at the
			// current position and scale; the scale tween starts after 0.1 s.
			rt.DOMove(transform.position + (Vector3.up * -5), 0.35f).From();
			rt.DOScale(Vector2.zero, 0.25f).SetEase(Ease.OutBack).SetDelay(0.1f).From();
		}
	}
}
