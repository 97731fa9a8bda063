/*
 * Shows a gold reward as a coin stack and count. When the reward allows it and a rewarded video is
 * available, it also offers a button to watch an ad for more coins. Clicking the button opens a
 * popup; its action hides the button, plays the video, and waits for the server's reward message.
 * It then adds the extra coins to the stack and counts the label up to the new total. The click
 * listener is added in ShowEnumerator and removed in HideEnumerator, so each show needs a hide
 * before the next show or the listeners stack.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Ads.RewardVideo;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Promises;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class GoldRewardGUI : CountableRewardGUI
	{
		[SerializeField] private RewardStackGUI coinStack;
		[SerializeField] private TextButtonSubPrefab upgradeButton;
		[SerializeField] private RewardedVideoAdPlacement adPlacement;
		[SerializeField] private Sprite watchAdSprite;

		private Vector3 stackPosition;

		private ServiceReference<KongAnalyticsService> analyticsService;
		private ServiceReference<ILocalizationService> localizationService;

		private ResourceReward reward;
		
		public override void OnWindowInitialized(Window window)
		{
			base.OnWindowInitialized(window);
			this.stackPosition = this.coinStack.transform.localPosition;
		}

		void OnWatchAdClicked()
		{
			// Ignores clicks that arrive while the window object is inactive.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			string content = localizationService.Reference.GetString("coin-boost-message", null);
			var data = new ButtonData("watch-ad-button", watchAdSprite, OnWatchAd, true);

			InfoPopupWindow.ShowButtonOrClose(string.Empty, content, data);
		}
		
		private void OnWatchAd()
		{
			// The button is hidden first so it cannot start a second ad for this reward.
			this.upgradeButton.gameObject.SetActive(false);

			IPromise promise =
				new Func<IPromise>(() => { return RewardedVideoManager.Instance.ShowRewardedVideo(adPlacement); }
				).Invoke()
					.Then<ResourceReward>(() =>
					{
						//Wait for the reward to be sent to the user.
						var multi = ServiceLocator.Instance.GetService<MultiplayerService>(true);
						// The listener is registered before the watched-ad notice is sent, so a
						// reply that comes back at once is still caught.
						var rewardPromise = multi.ListenOnce<ReceiveAdRewardListener, UserDataUpdate>()
							.Catch((exception) =>
							{
								Promise.Rejected(exception);
							}).Then<ResourceReward>((userDataUpdate) =>
							{ //Track our cash ad payout, in case the new reward is different than the normal
								// Takes the first resource reward in the update, or null if there
								// is none.
								var newReward = userDataUpdate.Rewards.OfType<ResourceReward>().FirstOrDefault();
								analyticsService.Reference.EconomyTransaction("AD Reward", "", "Coin Boost",
									userDataUpdate); //Do the analytics
								return Promise<ResourceReward>.Resolved(newReward);
							});
						multi.SendAdWacthed("coin-bonus-reward");
						return rewardPromise;
					})
					.Then((Func<ResourceReward, IPromise>)((newReward) =>
					{
						// Builds a new reward with the same resource and the summed amount. For
						// example, 100 coins plus an ad reward of 50 gives 150. Only 50 new coins
						// are added to the stack, and after their animation ShowAmount(150) counts
						// the label up from 100.
						this.reward = new ResourceReward(reward.Resource.Id, reward.Amount + newReward.Amount, false);
						this.coinStack.AddStackObjects(newReward.Amount);
						var duration = this.coinStack.CalculateAnimationDuration(newReward.Amount);
						Routine.WaitForSeconds(duration, () => { ShowAmount(reward.Amount); });
						return Promise.Resolved();
					})).Catch((exc) =>
					{
						// Any failure along the chain, including the video itself, ends here with
						// a popup and a log entry.
						InfoPopupWindow.ShowConfirmOrClose(string.Empty, localizationService.Reference.GetString("ad-failure", null), null);
						Debug.LogError(exc.Message);
					});
			
			// The same promise drives analytics and the status window, so both follow the whole
			// chain and not only the video.
			analyticsService.Reference.AdStart(promise, "Reward Video", "End of Battle", "Coin Boost");

			StatusWindow.Show(promise);
		}
		
		public override void Setup(Reward currentReward)
		{
			this.reward = (ResourceReward) currentReward;

			this.coinStack.DisableAllStackObjects();
		}

		public override IEnumerator ShowEnumerator()
		{
			upgradeButton.gameObject.SetActive(false);
			
			this.coinStack.transform.localPosition = stackPosition;

			int amount = this.reward.Amount;
			this.coinStack.AddStackObjects(amount);

			float duration = this.coinStack.CalculateAnimationDuration(amount);

			yield return new WaitForSeconds(duration);


			ShowAmount(this.reward.Amount);

			// The button appears only if the reward carries an ad upgrade and the placement has a
			// video ready.
			upgradeButton.gameObject.SetActive(reward.HasAdUpgrade && RewardedVideoManager.Instance.IsAvailable(adPlacement));
			upgradeButton.Instance.Button.onClick.AddListener(OnWatchAdClicked);
			yield return WaitForUserInput();
		}

		public override IEnumerator HideEnumerator()
		{
			upgradeButton.gameObject.SetActive(false);
			upgradeButton.Instance.Button.onClick.RemoveAllListeners();
			HideAmount();

			float duration = 0.5f;
			this.coinStack.MoveObjects(0.15f, duration);

			this.coinStack.transform.DOLocalMoveX(80f, duration).SetEase(Ease.InQuad);

			yield return new WaitForSeconds(duration);
		}
	}
}
