/*
 * Lays pages out in a row along x inside dragTransform, pageDistance apart, and shows one at a
 * time by moving uiCamera sideways. Dragging the background moves the camera with the pointer. On
 * release, the averaged recent drag momentum either moves one page in the swipe direction or snaps
 * to the page nearest the camera. AnimateToPage tweens the camera, swaps which page is active,
 * shown and selected, and raises OnSelectedPageChanged. The pooling hooks set pageDistance and the
 * drag handlers (OnPool), reset the view (OnSpawn) and destroy the pages (OnDespawn); OnPool must
 * run before pages are added, since their positions use pageDistance.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Pooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    /// <summary>
    /// Class to handle multiple pages in the UI
    /// places the pages in 3d space so they don't overlap
    /// and can be rendered by the same camera
    /// </summary>
    public class PageViewRenderer : MonoBehaviour, IOnSpawn, IOnPool, IOnDespawn
    {
        /// <summary>
        /// Raised with the new index after AnimateToPage changes the selection, and by
        /// ResetSelectedPage even when the index is already zero.
        /// </summary>
        public event Action<int> OnSelectedPageChanged;

        [SerializeField]
        private UnityEngine.Camera uiCamera;

        public Canvas Canvas
        {
            get { return canvas; }
        }

        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private DragListener backgroundDragListener;

        [SerializeField]
        private RectTransform dragTransform;

        [SerializeField]
        private RectTransform pageViewTransform;

        /// <summary>
        /// Compared with the average of delta.x times Time.deltaTime over the last drag samples; a
        /// larger absolute average counts as a swipe to the neighbouring page.
        /// </summary>
        [SerializeField]
        private float swipeThreshold = 30f;

        private List<Page> activePages = new List<Page>();
        public List<Page> ActivePages { get { return activePages; } }
        /// <summary>
        /// Holds at most the three most recent drag samples used to judge swipe momentum.
        /// </summary>
        private Queue<float> dragMomentumQueue = new Queue<float>();

        private float pageDistance;
        private int pageDraggingTowards = -1;
        private int selectedPage;

        public int SelectedPage
        {
            get { return selectedPage; }
        }

        public Page CurrentPage
        {
            // Indexes the list directly, so it throws when no pages have been created.
            get { return activePages[selectedPage]; }
        }

        #region Create and destroy pages

        /// <summary>
        /// Copies the anchored position, anchors, offsets and pivot, so the page view takes the
        /// same rectangle as rectTransform.
        /// </summary>
        public void SetTransform(RectTransform rectTransform)
        {
            pageViewTransform.anchoredPosition = rectTransform.anchoredPosition;
            pageViewTransform.anchorMax = rectTransform.anchorMax;
            pageViewTransform.anchorMin = rectTransform.anchorMin;
            pageViewTransform.offsetMax = rectTransform.offsetMax;
            pageViewTransform.offsetMin = rectTransform.offsetMin;
            pageViewTransform.pivot = rectTransform.pivot;
        }

        public void OnSpawn()
        {
            // Adds 3000 units to the local y position on each spawn.
            transform.localPosition += Vector3.up * 3000f;
            ResetSelectedPage();
            backgroundDragListener.Enabled = true;
            Enable(true);
        }

        /// <summary>
        /// Creates numberOfPages copies of one prefab and appends them after any pages already
        /// present; the returned array holds only the new pages.
        /// </summary>
        public T[] CreatePages<T>(int numberOfPages, Page pagePrefab) where T : Page
        {
            T[] pages = new T[numberOfPages];
            for (int i = 0; i < numberOfPages; i++)
            {
                pages[i] = AddPage<T>(pagePrefab);
            }
            return pages;
        }

        /// <summary>
        /// Creates one page per prefab, in array order, also appended after the existing pages.
        /// </summary>
        public T[] CreatePages<T>(Page[] pagePrefabs) where T : Page
        {
            int count = pagePrefabs.Length;
            T[] pages = new T[count];
            for (int i = 0; i < count; i++)
            {
                pages[i] = AddPage<T>(pagePrefabs[i]);
            }
            return pages;
        }

        /// <summary>
        /// Creates a page of the type set as filter,
        /// places it next to the other pages in the renderer
        /// and only activates it when it is the selected page.
        /// </summary>
        private T AddPage<T>(Page pagePrefab) where T : Page
        {
            T page = Instantiate(pagePrefab.gameObject).GetComponent<T>();
            page.transform.SetParent(dragTransform, false);

            // The index is the count before adding, so it is the new page's slot. With
            // pageDistance 1080, the third page (index 2) sits at x = 2160.
            int index = activePages.Count;
            activePages.Add(page);

            // Only the page that matches the current selection starts active.
            page.Active = index == selectedPage;

            RectTransform rectTransform = page.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(index * pageDistance, 0);

            return page;
        }

        #endregion

        #region Enabling and disabling

        public void Enable(bool enable)
        {
            uiCamera.enabled = enable;
        }

        public void OnGUI()
        {
            GUI.Box(new Rect(-200, 0, 0, 0), "t");
        }

        /// <summary>
        /// When pooled, we calculate the distance between pages and subscribe to the drag events
        /// </summary>
        public void OnPool()
        {
            // Scales the screen width to a height of 1920 units. A screen 1080 wide and 1920 high
            // gives 1920 / 1920 × 1080 = 1080; a screen 1920 wide and 1080 high gives about 3413.
            pageDistance = 1920f / Screen.height * Screen.width;
            backgroundDragListener.AddDragListener(OnDrag);
            backgroundDragListener.AddEndDragListener(OnDragEnd);
        }

        #endregion

        #region Drag behaviour

        private void OnDrag(PointerEventData eventData)
        {
            Vector3 localCamPosition = uiCamera.transform.localPosition;
            // Dividing by the canvas scale factor turns screen pixels into canvas units. The
            // camera moves opposite to the pointer, so the content moves with it.
            localCamPosition.x -= eventData.delta.x / canvas.scaleFactor;
            uiCamera.transform.localPosition = localCamPosition;

            // Keeps the three newest samples and discards older ones.
            dragMomentumQueue.Enqueue(eventData.delta.x * Time.deltaTime);
            if (dragMomentumQueue.Count > 3)
                dragMomentumQueue.Dequeue();
        }

        private void OnDragEnd(PointerEventData eventData)
        {
            float[] dragMomentums = dragMomentumQueue.ToArray();
            float dragMomentum = 0;
            for (int i = 0; i < dragMomentums.Length; i++)
            {
                dragMomentum += dragMomentums[i];
            }
            // Averages the kept samples. With no samples this is 0/0, which is NaN, so the
            // threshold test fails and the page is chosen from the camera position.
            dragMomentum /= dragMomentums.Length;

            int index;
            // Example: samples of 40, 35 and 30 average 35, above the default threshold of 30, and
            // a positive drag steps back to selectedPage − 1. A weaker drag snaps to the nearest
            // page instead.
            if (Mathf.Abs(dragMomentum) > swipeThreshold)
                index = ClampIndex(selectedPage + (dragMomentum > 0 ? -1 : 1));
            else
                index = GetPageIndex(uiCamera.transform.localPosition.x);

            AnimateToPage(index);
        }

        #endregion

        #region Selecting pages

        private int GetPageIndex(float xPosition)
        {
            // Example: camera x 1700 with pageDistance 1080 gives 1.57, which rounds to 2 and is
            // then clamped to the last existing page.
            return ClampIndex(Mathf.RoundToInt(xPosition / pageDistance));
        }

        private float GetPosition(int index)
        {
            return pageDistance * ClampIndex(index);
        }

        public void AnimateToPage(Page page, bool instant = false)
        {
            // Pages that are not in ActivePages are ignored.
            int pageIndex = ActivePages.IndexOf(page);
            if (pageIndex < 0) return;

            AnimateToPage(pageIndex, instant: instant);
        }

        /// <summary>
        /// Animates the uiCamera's x position to the page index
        /// so that it displays that page
        /// </summary>
        private void AnimateToPage(int pageIndex, bool instant = false)
        {
            // Instant moves still tween, but over 0.01 seconds instead of 0.3.
            uiCamera.transform.DOMoveX(GetPosition(pageIndex), instant ? 0.01f : 0.3f);

            // Reselecting the current page only re-centres the camera. Otherwise, the old page is
            // deactivated and hidden before selectedPage changes, then the new page is shown and
            // listeners receive the new index.
            if (pageIndex != selectedPage)
            {
                ActivePages[selectedPage].Active = false;
                ActivePages[pageIndex].Active = true;
                ActivePages[selectedPage].Hide();
                selectedPage = pageIndex;
                ActivePages[selectedPage].Show();
                if (OnSelectedPageChanged != null)
                {
                    OnSelectedPageChanged(selectedPage);
                }
            }
        }

        private int ClampIndex(int index)
        {
            return Mathf.Clamp(index, 0, activePages.Count - 1);
        }

        #endregion

        #region Cleanup

        public void OnDespawn()
        {
            Cleanup();
        }

        public void Cleanup()
        {
            // Destroys each page GameObject and empties the list. selectedPage and the camera
            // position stay as they are until ResetSelectedPage runs on the next spawn.
            for (int i = 0; i < activePages.Count; i++)
            {
                Destroy(activePages[i].gameObject);
            }
            activePages.Clear();
            // Asks Unity to release assets that are no longer referenced now that the pages are
            // gone.
            UnityEngine.Resources.UnloadUnusedAssets();
        }
        #endregion

        #region Canvas MoveTo and MoveFrom

        /// <summary>
        ///  Moves the page to a new canvas.
        /// changes the parent and position to match the new canvas
        /// </summary>
        public void MoveToNewCanvas(Transform objectToMove, Transform newParent, Canvas toRootCanvas)
        {
            Vector3 position = objectToMove.position;
            // Removes the camera's x offset from the page row before mapping the point through
            // this canvas's local space into toRootCanvas's world space.
            position.x -= uiCamera.transform.localPosition.x;
            Vector3 newPosition = toRootCanvas.transform.TransformPoint(canvas.transform.InverseTransformPoint(position));

            // The parent is set without keeping the world position, and the computed position is
            // applied afterwards.
            objectToMove.SetParent(newParent, false);
            objectToMove.position = newPosition;
        }

        /// <summary>
        ///  Moves the page from a new canvas.
        /// changes the parent and position from the earlier canvas to match the current visible camera on the page
        /// </summary>
        public void MoveFromCanvas(Transform objectToMove, Transform newParent, Canvas fromRootCanvas)
        {
            Vector3 newPosition = canvas.transform.TransformPoint(fromRootCanvas.transform.InverseTransformPoint(objectToMove.position));
            // Adds the camera's current x offset back, the reverse of MoveToNewCanvas, so the
            // object lands in the part of the page row the camera is showing.
            newPosition.x += uiCamera.transform.localPosition.x;

            objectToMove.SetParent(newParent, false);
            objectToMove.position = newPosition;
        }

        #endregion

        public void DisableSwipe()
        {
            // In this class, only OnSpawn turns dragging back on.
            backgroundDragListener.Enabled = false;
        }

        public void ResetSelectedPage()
        {
            // Jumps the camera to page 0 without a tween and without changing which page is
            // Active, shown or hidden.
            Vector3 localPos = uiCamera.transform.localPosition;
            localPos.x = 0;
            uiCamera.transform.localPosition = localPos;
            selectedPage = 0;
            if (OnSelectedPageChanged != null)
                OnSelectedPageChanged(selectedPage);
        }
    }
}
