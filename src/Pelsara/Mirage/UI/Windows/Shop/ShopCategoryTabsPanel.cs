/*
 * Builds one shop page per category from prefabs, creates a tab for each page, and refreshes the
 * tabs whenever the selected page changes. Show and Hide must be called in pairs so the
 * page-change handler is added and removed once.
 */
using System.Linq;
using Pelsara.Framework.Attributes;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.UI.Widgets.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Shop
{
	public class ShopCategoryTabsPanel : MonoBehaviour
	{
		public PageView PageView
		{
			get { return pageView; }
		}

		[SerializeField]
		private PageView pageView;
		[SerializeField, EnumAsIndex(typeof(ShopCategory))]
		public ShopCategoryPage[] pagePrefabPerCategory;
		private ShopCategoryPage[] pages;
		[SerializeField]
		private UnityEngine.UI.LayoutGroup tabView;
		[SerializeField]
		private ShopCategoryPageTab tabPrefab;

		public void Show()
		{
			pageView.Initialize();
			// Pages must exist before the tabs are populated, since each tab visualizes one page.
			pages = pageView.CreatePages(pagePrefabPerCategory);
			PopulateTabView();
			pageView.Renderer.OnSelectedPageChanged += OnSelectedPageChanged;
			for (int i = 0; i < pages.Length; i++)
			{
				pages[i].Display();
			}
		}

		public void Hide()
		{
			pageView.Renderer.OnSelectedPageChanged -= OnSelectedPageChanged;
			pageView.Cleanup();
		}

		private void PopulateTabView()
		{
			tabView.Populate<ShopCategoryPage, ShopCategoryPageTab>(pages.ToList(), tabPrefab.gameObject, OnTabCreated, true);
		}

		private void OnTabCreated(ShopCategoryPageTab tab)
		{
			tab.OnClick += () => 
			{
				// Clicking a tab animates the page view to that tab's page.
				pageView.Renderer.AnimateToPage(tab.Item, false);
			};
		}

		private void OnSelectedPageChanged(int newSelectedPageIndex)
		{
			tabView.Refresh();
		}
	}
}
