/*
 * Hosts pages in a pooled PageViewRenderer, with an optional row of tick images whose marker
 * follows the selected page. Initialize must run before CreatePages: it spawns the renderer from
 * the UI pool and subscribes the tick update. Cleanup hides the current page, unsubscribes and
 * returns the renderer to the pool. The window show, hide and focus callbacks forward to the
 * current page or the renderer's children, and do nothing while there is no renderer.
 */
using DG.Tweening;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class PageView : MonoBehaviour, IOnWindowFocus, IOnWindowHide, IOnWindowShow
	{
		private PageViewRenderer pageViewRenderer;
		public PageViewRenderer Renderer
		{
			get
			{
				return pageViewRenderer;
			}
		}

		[SerializeField]
		private Image emptyPageTick;

		[SerializeField]
		private Transform activePageTick;

		[SerializeField]
		private bool DisableSwipe;

		[SerializeField]
		private bool useTicks = true;

		private List<Image> pageTicks = new List<Image>();

		public void Initialize()
		{
			var pageRendererObject = SimplePool.SpawnType<UIPoolType>(UIPoolType.PageView);
			pageViewRenderer = pageRendererObject.GetComponent<PageViewRenderer>();
			pageViewRenderer.SetTransform(GetComponent<RectTransform>());

			if (DisableSwipe)
			{
				pageViewRenderer.DisableSwipe();
			}
			if (useTicks == true)
			{
				pageViewRenderer.OnSelectedPageChanged += UpdatePageTicks;
			}
		}

		private void UpdatePageTicks(int index)
		{
			// With 5 ticks, an index of 7 is clamped to 4.
			index = Mathf.Clamp(index, 0, pageTicks.Count - 1);

			activePageTick.gameObject.SetActive(true);
			activePageTick.SetParent(pageTicks[index].transform, false);
			activePageTick.transform.localPosition = Vector3.zero;
			// DOKill(true) finishes any running pop first, so each page change restarts the
			// marker's grow from zero.
			activePageTick.DOKill(true);
			activePageTick.localScale = Vector3.zero;
			activePageTick.DOScale(1, .25f);
		}

		public T[] CreatePages<T>(int numberOfPages, Page pagePrefab) where T : Page
		{
			if(useTicks == true)
			{
				// The marker is detached first so it is not despawned along with a tick it sits
				// under.
				activePageTick.SetParent(null, false);
				// Extra ticks are removed from the end. With 6 ticks and 4 pages, indices 5 and 4
				// go back to the pool.
				for(int i = pageTicks.Count - 1; i >= numberOfPages; i--)
				{
					SimplePool.Despawn(pageTicks[i].gameObject);
					pageTicks.RemoveAt(i);
				}
				// Missing ticks are pooled copies of the emptyPageTick template, placed under the
				// template's parent.
				for(int i = pageTicks.Count; i < numberOfPages; i++)
				{
                    Image tick = SimplePool.Spawn(emptyPageTick.gameObject).GetComponent<Image>();
                    tick.gameObject.SetActive(true);
                    tick.transform.SetParent(emptyPageTick.transform.parent, false);
					pageTicks.Add(tick);
				}
				activePageTick.SetAsLastSibling();
				UpdatePageTicks(pageViewRenderer.SelectedPage);
			}
			return pageViewRenderer.CreatePages<T>(numberOfPages, pagePrefab);
		}

		/// <summary>
		/// This overload leaves the tick row untouched.
		/// </summary>
		public T[] CreatePages<T>(T[] pagePrefabs) where T : Page
		{
			return pageViewRenderer.CreatePages<T>(pagePrefabs);
		}

		public void Cleanup()
		{
			pageViewRenderer.CurrentPage.Hide();
			pageViewRenderer.OnSelectedPageChanged -= UpdatePageTicks;
			SimplePool.Despawn(pageViewRenderer.gameObject);
			pageViewRenderer = null;
		}

		public void OnWindowFocus()
		{
			if (pageViewRenderer == null)
				return;

			// Passing true includes inactive children, so hidden pages are told about focus too.
			var items = pageViewRenderer.GetComponentsInChildren<IOnWindowFocus>(true);

			for (int i = 0; i < items.Length; i++)
			{
				items[i].OnWindowFocus();
			}
		}

		public void OnWindowHide()
		{
			if (pageViewRenderer == null)
				return;

			pageViewRenderer.CurrentPage.Hide();
		}

		public void OnWindowShow()
		{
			if (pageViewRenderer == null)
				return;

			pageViewRenderer.CurrentPage.Show();
		}
	}
}
