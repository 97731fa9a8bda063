/*
 * On each show, requests the user's products from the multiplayer service and keeps a status
 * window up until they arrive. It then builds the category tabs and jumps to the remembered tab.
 * It tracks the selected tab so focus returns there, and it raises an event when the tab changes.
 * Purchase results from three listeners open a reward screen, and the shop reopens after it.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.Shop;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Data;
using Pelsara.Mirage.UI.Windows.RewardDisplay;
using Pelsara.Mirage.UI.Windows.Shop;
using Promises;
using UnityEngine;
using Pelsara.Mirage.Resources;

namespace Pelsara.Mirage.UI.Windows
{
	public class ShopWindow : Window, IOnWindowFocus, IOnWindowHide, IOnWindowShow, IOnWindowInitialized, IOnBackButtonPressed
	{
		/// <summary>
		/// Index into the page renderer's active pages; Show sets it before opening, and tab
		/// changes update it afterwards.
		/// </summary>
		private int activeTabIndex;
		
		#pragma warning disable 0649
		[SerializeField]
        private TextButtonSubPrefab backButton;
		[SerializeField]
		private ShopCategoryTabsPanel tabsPanel;
		#pragma warning restore 0649

		private readonly ServiceReference<MultiplayerService> multiplayerService = new ServiceReference<MultiplayerService>();
		private readonly ServiceReference<IShopService> shopService = new ServiceReference<IShopService>();

		public event Action<int> OnShopTabChangedEvent;

		private void DispatchShopPageChangedEvent(int newTabIndex)
		{
			if (OnShopTabChangedEvent != null)
			{
				OnShopTabChangedEvent(newTabIndex);
			}
		}

		public int ActiveTabIndex
		{
			get { return activeTabIndex; }
		}

        public static void Show(ShopCategory shopCategory)
		{
			var windowService = new ServiceReference<IWindowService>();
			var window = windowService.Reference.GetWindow<ShopWindow>();
			window.activeTabIndex = (int)shopCategory;
			window.Open();
		}

        public static void Show()
        {
            var windowService = new ServiceReference<IWindowService>();
            var window = windowService.Reference.GetWindow<ShopWindow>();
            // Defaults to index 1 and switches to index 0 when the shop service reports new timed
            // products.
            window.activeTabIndex = 1;
            if (window.shopService.Reference.HasNewTimedProductsAvailable())
            {
                window.activeTabIndex = 0;
            }
            window.Open();
        }
        public void OnWindowInitialized(Window window)
		{
			multiplayerService.Reference.GetListener<ReceiveShopItemListener>().AddCallback(OnReceiveRewards);
			multiplayerService.Reference.GetListener<ReceiveStoreItemListener>().AddCallback(OnReceiveRewards);
			multiplayerService.Reference.GetListener<ReceiveCardItemListener>().AddCallback(OnReceiveRewards);
            backButton.Instance.Button.onClick.AddListener(() => {
                // Going back is skipped while the page view has no renderer, the same check
                // OnWindowFocus makes.
                if (tabsPanel.PageView.Renderer != null)
                {
                    windowService.Reference.Open(WindowID.MainMenuWindow);
                }
            });
		}

		public void OnWindowShow()
		{
			UpdateUserProducts();
		}


		public void OnWindowFocus()
		{
			// Without a renderer there are no pages to animate to, so focus is ignored.
			if (tabsPanel.PageView.Renderer == null)
			{
				return;
			}

			tabsPanel.PageView.Renderer.AnimateToPage(tabsPanel.PageView.Renderer.ActivePages[activeTabIndex], true);
		}

		public void OnWindowHide()
		{
			tabsPanel.PageView.Renderer.OnSelectedPageChanged -= OnShopTabChanged;
			tabsPanel.Hide();
		}

		private void UpdateUserProducts()
		{
			// The panel stays hidden until products arrive, and the request runs one frame later.
			tabsPanel.gameObject.SetActive(false);
			Routine.WaitForNumberOfFrames(1, () =>
			{
				// The one-shot listener is registered before the request is sent so the reply
				// cannot be missed; the status window follows this promise.
				var promise = multiplayerService.Reference.ListenOnce<ReceiveUserProductsListener>().Then(() => OnUserProductsReceived());
				StatusWindow.Show(promise, true, 0f);
				// Records when loading began, to pair with the LoadingEnds call once products
				// arrive.
				DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.TimeLoadingStarted, DateTime.Now);
				
				multiplayerService.Reference.SendUserProductsRequest();
			});
		}

		private IPromise OnUserProductsReceived()
		{
			var promise = new Promise();
			KongAnalyticsService service = ServiceLocator.Instance.GetService<KongAnalyticsService>(true);
			service.LoadingEnds("Shop Offers");
			Routine.WaitForSeconds(0.1f, () =>
			{
				tabsPanel.gameObject.SetActive(true);
				tabsPanel.Show();
				tabsPanel.PageView.Renderer.AnimateToPage(tabsPanel.PageView.Renderer.ActivePages[activeTabIndex], true);
				tabsPanel.PageView.Renderer.OnSelectedPageChanged += OnShopTabChanged;
				// Resolving only after the panel is shown keeps the status window up through the
				// 0.1 s delay.
				promise.Resolve();
			});
			return promise;
		}

		private void OnShopTabChanged( int newTabIndex)
		{
			// Remembered so OnWindowFocus returns to this tab.
			activeTabIndex = newTabIndex;
            DispatchShopPageChangedEvent(newTabIndex);
		}
        #pragma warning disable 0618

		private void OnReceiveRewards(ReceiveStoreItemData receiveStoreItemData)
		{
			OnReceiveRewards(receiveStoreItemData.userDataUpdate);
		}

		private void OnReceiveRewards(UserDataUpdate userDataUpdate)
		{
			// Updates without rewards show nothing and leave the shop as it is.
			if (userDataUpdate.Rewards.Count > 0)
			{
				var progressReward = new ProgressReward(userDataUpdate);
				// The reward screen does not navigate back on its own; the shop is reopened when
				// it finishes instead.
				progressReward.SetReturnToPreviousScreen(false);
				progressReward.Show().Then(() =>
				{
					OnRewardsShown();
				});
			}
		}

		private void OnRewardsShown()
		{
			Open();
		}

	    public void OnBackButtonPressed()
	    {
	        // The device back button reuses the on-screen button's click handler.
	        backButton.Instance.Button.onClick.Invoke();
	    }
    }
}
