/*
 * Extends the collection card for deck editing. It shows whether the card is already in the deck
 * given to SetDeck, and it lets cards outside the deck start a drag-down that is forwarded through
 * OnBeginDragDownEvent. It also plays the animations for a card entering the deck
 * (SetInDeckVisuals) or coming back out (ReturnCard). The drag handler is attached only while the
 * card is draggable and detached as soon as a drag starts.
 */
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Graphics;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.UI.Visualizers;
using TMPro;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class DeckEditCollectionCard : CollectionCardVisualizer {
        private DeckTemplate deckTemplate;

        [SerializeField]
        private GameObject background;

        [SerializeField]
        private CanvasGroup inDeckSign;

        public event Action<CardVisuals, PointerEventData> OnBeginDragDownEvent;

        /// <summary>
        /// Must be set before the frame after OnDisplay, which is when deck membership is read; a
        /// null deck shows every card as not in the deck.
        /// </summary>
        public void SetDeck(DeckTemplate deckTemplate)
        {
            this.deckTemplate = deckTemplate;
        }

        protected override void OnReset()
        {
            base.OnReset();

            OnBeginDragDownEvent = null;
            cardVisuals.OnBeginDragDownEvent -= OnBeginCardDragDown;
        }

        public void ReturnCard(CardVisuals animationVisuals)
        {
            Transform originalParent = animationVisuals.transform.parent;
            Vector3 originalCardLocalPosition = animationVisuals.transform.localPosition;
            Vector3 originalCardLocalScale = animationVisuals.transform.localScale;

            // Finds the target pose in two steps. The card is first placed at this card's origin,
            // then re-parented to the original parent while that parent's rotation is temporarily
            // identity, so the resulting local values ignore its rotation; the rotation is
            // restored afterward.
            Quaternion deltaRotation = animationVisuals.transform.parent.rotation;
            animationVisuals.transform.SetParent(cardVisualsSubPrefab.transform, false);
            animationVisuals.transform.localPosition = Vector3.zero;
            animationVisuals.transform.localScale = Vector3.one;
            originalParent.rotation = Quaternion.identity;

            animationVisuals.transform.SetParent(originalParent, true);
            originalParent.rotation = deltaRotation;
            Vector3 targetPosition = animationVisuals.transform.localPosition;

            // Puts the card back where it started so the animation runs from there to the computed
            // target.
            animationVisuals.transform.localPosition = originalCardLocalPosition;
            Vector3 targetScale = animationVisuals.transform.localScale;
            animationVisuals.transform.localScale = originalCardLocalScale;

            animationVisuals.AnimateTo(0.2f, offset: targetPosition, scale: targetScale);
            inDeckSign.DOFade(0f, 0.2f).OnComplete(() => {
                inDeckSign.gameObject.SetActive(false);
            });

            // The delay matches the 0.2 s animation. After it, the moving card is released to the
            // visuals manager, this card's own visuals reappear, and dragging is enabled again.
            Routine.WaitForSeconds(0.2f, () => {
                animationVisuals.transform.SetParent(cardVisualsSubPrefab.transform);
                visualsManager.Reference.ReleaseCardVisuals(animationVisuals);
                cardVisuals.gameObject.SetActive(true);
                cardVisuals.SetAvailableGraphics(true);
                background.SetActive(false);
                cardVisuals.OnBeginDragDownEvent += OnBeginCardDragDown;
            });
        }

        protected override void OnDisplay()
        {
            base.OnDisplay();

            background.gameObject.SetActive(false);
            Routine.WaitForNumberOfFrames(1, () =>
            {
                bool inDeck = deckTemplate != null && deckTemplate.CardIds.Contains(Item.CardTemplate.Id);

                cardVisuals.SetAvailableGraphics(!inDeck);
                inDeckSign.gameObject.SetActive(inDeck);

                if(inDeck)
                {
                    inDeckSign.alpha = 1f;
                }

                else
                {
                    // Unsubscribing first keeps repeated displays from stacking duplicate
                    // handlers.
                    cardVisuals.OnBeginDragDownEvent -= OnBeginCardDragDown;
                    cardVisuals.OnBeginDragDownEvent += OnBeginCardDragDown;
                }
            });
        }

        private void OnBeginCardDragDown(CardVisuals visuals, PointerEventData eventData)
        {
            // Detached at once so one press forwards a single drag; ReturnCard or a later display
            // re-attaches it.
            cardVisuals.OnBeginDragDownEvent -= OnBeginCardDragDown;
            background.SetActive(true);
            cardVisuals.SetAvailableGraphics(false);

            if(OnBeginDragDownEvent != null)
            {
                OnBeginDragDownEvent(visuals, eventData);
            }
        }

        public void SetInDeckVisuals()
        {
            cardVisuals.gameObject.SetActive(true);
            cardVisuals.SetAvailableGraphics(false);

            // The background is hidden only once the card finishes its 0.2 s move.
            cardVisuals.AnimateTo(0.2f).OnComplete(() => {
                background.gameObject.SetActive(false);
            });

            inDeckSign.gameObject.SetActive(true);
            inDeckSign.alpha = 0f;
            inDeckSign.DOFade(1f, 0.2f);
            // From() slides the sign from local y 0 to its set position while it fades in.
            inDeckSign.transform.DOLocalMoveY(0f, 0.2f).From();
        }
    }
}
