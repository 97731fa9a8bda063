/*
 * Keeps one instantiated indicator per page and scales the selected one up to selectedScale,
 * leaving the rest at 1. Indicators are created on demand and never destroyed; indicators past the
 * page count, or for pages with no rows, are only hidden. It follows one PageSwipe at a time
 * through its page-change event, unsubscribing when switching swipes and on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    /// <summary>
    /// Shows an indicator per page and marks the selected one
    /// </summary>
    public class SwipeFeedback : MonoBehaviour
    {
        /// <summary>
        /// Only the row count is read; a page with zero or fewer rows gets a hidden indicator.
        /// </summary>
        public struct PageInfo
        {
            public readonly int rows;

            public PageInfo(int rows)
            {
                this.rows = rows;
            }
        }

        [SerializeField]
        private GameObject indicatorPrefab;

        [SerializeField]
        private Transform indicatorRoot;

        [SerializeField]
        private float selectedScale = 1.5f;

        private PageSwipe pageSwipe;
        private List<GameObject> indicators = new List<GameObject>();

        /// <summary>
        /// Unsubscribes from the previous swipe first so one handler never listens to two swipes;
        /// the argument must not be null, since it is subscribed to directly.
        /// </summary>
        public void SetPageSwipe(PageSwipe pageSwipe)
        {
            if (this.pageSwipe != null)
            {
                this.pageSwipe.OnSelectedPageChanged -= OnSelectedPageChanged;
            }

            this.pageSwipe = pageSwipe;
            pageSwipe.OnSelectedPageChanged += OnSelectedPageChanged;
        }

        public void SetPages(List<PageInfo> pages, int selectedPage)
        {
            // Grows the list up to the page count; e.g. 2 indicators and 4 pages adds 2, while 5
            // indicators and 3 pages adds none and the loop below hides the last 2.
            while (indicators.Count < pages.Count)
            {
                indicators.Add(Instantiate(indicatorPrefab, indicatorRoot));
            }

            for (int i = 0; i < indicators.Count; i++)
            {
                indicators[i].SetActive(i < pages.Count && pages[i].rows > 0);
            }

            SelectIndicator(selectedPage);
        }

        private void OnSelectedPageChanged(int previousPage, int page)
        {
            SelectIndicator(page);
        }

        private void SelectIndicator(int page)
        {
            for (int i = 0; i < indicators.Count; i++)
            {
                // Selection is shown by scale alone; a page index outside the list leaves every
                // indicator at scale 1.
                indicators[i].transform.localScale = Vector3.one * (i == page ? selectedScale : 1f);
            }
        }

        private void OnDestroy()
        {
            if (pageSwipe != null)
            {
                pageSwipe.OnSelectedPageChanged -= OnSelectedPageChanged;
            }
        }
    }
}
