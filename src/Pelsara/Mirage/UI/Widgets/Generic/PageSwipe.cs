/*
 * Keeps a current page index inside a page count and moves it by one when a drag ends at least
 * minSwipeDistance sideways from where it began: a leftward swipe goes to the next page, a
 * rightward one to the previous. Swipe changes, and SetPage calls with animated true, raise
 * OnSelectedPageChanged with the old and new index. Deactivate makes finished drags be ignored
 * until Activate is called.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    /// <summary>
    /// Turns horizontal swipes over this object into page changes
    /// </summary>
    public class PageSwipe : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event Action<int, int> OnSelectedPageChanged;

        /// <summary>
        /// Compared against the horizontal distance in PointerEventData.position screen units.
        /// </summary>
        [SerializeField]
        private float minSwipeDistance = 100f;

        private int amountOfPages;
        private int currentPage;
        private bool active = true;
        private Vector2 dragStartPosition;

        /// <summary>
        /// Pulls an out-of-range current page back to the last page without raising the event; e.g.
        /// page 4 with a new amount of 3 becomes 2, and an amount of 0 gives 0.
        /// </summary>
        public void SetAmountOfPages(int amount)
        {
            amountOfPages = amount;
            if (currentPage >= amountOfPages)
            {
                currentPage = Mathf.Max(amountOfPages - 1, 0);
            }
        }

        /// <summary>
        /// The page is stored as given, with no range check; with animated false nothing is raised,
        /// so listeners such as SwipeFeedback keep showing the old page.
        /// </summary>
        public void SetPage(int page, bool animated)
        {
            int previousPage = currentPage;
            currentPage = page;

            if (animated)
            {
                DispatchOnSelectedPageChanged(previousPage, currentPage);
            }
        }

        public void Activate()
        {
            active = true;
        }

        public void Deactivate()
        {
            active = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragStartPosition = eventData.position;
        }

        /// <summary>
        /// Empty, but implementing IDragHandler is what makes Unity's event system deliver the
        /// begin and end drag events to this object.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }

            // Positive when the pointer moved right; vertical movement is not measured at all.
            float distance = eventData.position.x - dragStartPosition.x;
            if (Mathf.Abs(distance) < minSwipeDistance)
            {
                return;
            }

            // Negative distance adds one, positive subtracts one, clamped to 0..amountOfPages-1;
            // e.g. with 3 pages on page 2 a left swipe gives 3, clamped back to 2, so no event
            // fires.
            int page = Mathf.Clamp(currentPage + (distance < 0 ? 1 : -1), 0, Mathf.Max(amountOfPages - 1, 0));
            if (page != currentPage)
            {
                SetPage(page, true);
            }
        }

        private void DispatchOnSelectedPageChanged(int previousPage, int page)
        {
            if (OnSelectedPageChanged != null)
            {
                OnSelectedPageChanged(previousPage, page);
            }
        }
    }
}
