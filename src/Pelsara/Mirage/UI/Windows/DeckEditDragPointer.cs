/*
 * Moves its own transform to follow the pointer, converting the pointer's screen position into
 * world space on the parent's rectangle with the window service's UI camera. StartDrag animates
 * the card into this transform at 1.3 scale and big size, then subscribes to the card's drag and
 * end-drag events. Each drag event repositions the pointer and is passed on through OnCardDrag;
 * the end event unsubscribes and is passed on through OnCardDragEnd.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.UI.Windows
{
    /// <summary>
    /// Carries a card under the pointer while it is dragged between the collection and the deck
    /// </summary>
    public class DeckEditDragPointer : MonoBehaviour
    {
        public event Action<PointerEventData, CardVisuals> OnCardDrag;
        public event Action<PointerEventData, CardVisuals> OnCardDragEnd;

        private ServiceReference<IWindowService> windowService;

        /// <summary>
        /// Call once per drag; a second call before the drag ends would attach both handlers twice
        /// and forward every event twice.
        /// </summary>
        public void StartDrag(CardVisuals visuals, PointerEventData eventData)
        {
            SetPointerPosition(eventData);
            visuals.AnimateTo(.2f, transform, Vector3.zero, Vector3.one * 1.3f, false, CardVisuals.Size.Big);

            visuals.OnDragEvent += OnCardDragEvent;
            visuals.OnEndDragEvent += OnCardEndDragEvent;
        }

        private void OnCardDragEvent(CardVisuals visuals, PointerEventData eventData)
        {
            SetPointerPosition(eventData);

            if (OnCardDrag != null)
            {
                OnCardDrag(eventData, visuals);
            }
        }

        /// <summary>
        /// Unsubscribes before raising OnCardDragEnd, so later drags of this card only reach the
        /// pointer after another StartDrag.
        /// </summary>
        private void OnCardEndDragEvent(CardVisuals visuals, PointerEventData eventData)
        {
            visuals.OnDragEvent -= OnCardDragEvent;
            visuals.OnEndDragEvent -= OnCardEndDragEvent;

            if (OnCardDragEnd != null)
            {
                OnCardDragEnd(eventData, visuals);
            }
        }

        private void SetPointerPosition(PointerEventData eventData)
        {
            Vector3 worldPosition;
            // Needs a parent with a RectTransform and a window service whose UICamera matches the
            // canvas the pointer lies on.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), eventData.position, windowService.Reference.UICamera, out worldPosition);
            transform.position = worldPosition;
        }
    }
}
