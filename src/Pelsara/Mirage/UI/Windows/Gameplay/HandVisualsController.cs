/*
 * Lays out the local player's cards in a centered row under handAnchor, dims or brightens them
 * depending on whether the player may act, and passes a pressed card to the drag pointer.
 * OnWindowInitialized subscribes to game start and end. OnGameInitialized adds turn, timer and
 * result-queue listeners and fills the hand from the local player's cards, and OnGameTerminated
 * removes the turn and timer listeners and empties the hand. The hand is activated only while both
 * playersTurn and playerHasTime hold, on ResultQueueFinished or when a card is put back. The order
 * of cardsInHand decides each card's slot.
 */
namespace Pelsara.Mirage.UI.Windows.Gameplay
{
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.Routines;
    using Pelsara.Framework.UserInterface;
    using Pelsara.Mirage.Client;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Graphics;
    using Pelsara.Mirage.Timers;
    using Pelsara.Mirage.UI.Visualizers;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class HandVisualsController : MonoBehaviour, IOnWindowInitialized
    {
        [SerializeField]
        private Transform handAnchor;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private RectTransform cardDisplayAnchor;

        /// <summary>
        /// Uniform scale applied to cards while they sit in the hand.
        /// </summary>
        [SerializeField]
        private float cardSizeInHand = 0.6f;

        /// <summary>
        /// Where the hand moves, and how far it shrinks, while the bin is available.
        /// </summary>
        [SerializeField]
        private Vector3 binAvailablePosition;

        [SerializeField]
        private float binAvailableScale;
        
        private ServiceReference<IGameService> gameService;
        private ServiceReference<TimerService> timerService;
        private ServiceReference<VisualsManager> visualsManager;

        private ServiceReference<Gameplay.GameplayMessageService> messageService;
        
        private PlayerCardVisualsController controller;
        private List<CardVisuals> cardsInHand = new List<CardVisuals>();
        /// <summary>
        /// Resting local position of the hand, captured in OnWindowInitialized so the hand can
        /// return there when the bin becomes unavailable.
        /// </summary>
        private Vector3 handPosition;
        private bool isHandActive = true;
        private bool playersTurn;
        private bool playerHasTime;
        /// <summary>
        /// Id of the one pointer currently interacting with a card, or -1 for none. Other pointers
        /// are ignored while it is set.
        /// </summary>
        private int currentPointer = -1;
        private const string NOT_YOUR_TURN = "not-your-turn";
        private const string WAIT_FOR_ACTIONS = "wait-for-actions";
        /// <summary>
        /// Horizontal spacing between card centers in the hand layout.
        /// </summary>
        private float tileOffset = 265f;
        /// <summary>
        /// Slot of the last card taken out of the hand, or -1. PutBackInHand uses it to restore the
        /// card to its old position.
        /// </summary>
        private Int32 lastRemovedIndex = -1;

        public PlayerCardVisualsController Controller
        {
            get
            {
                return this.controller;
            }
            set
            {
                this.controller = value;
            }
        }

        public bool IsHandActive
        {
            get { return this.isHandActive; }
        }

        public void OnWindowInitialized(Window window)
        {
            this.gameService.Reference.OnGameInitializedEvent += this.OnGameInitialized;
            this.gameService.Reference.OnGameTerminatedEvent += this.OnGameTerminated;

            // Controller must already be assigned when this runs, because its BinController is
            // subscribed here.
            this.controller.BinController.OnAvailabilityChange += this.OnBinAvailabilityChange;

            this.handPosition = this.handAnchor.transform.localPosition;
        }

        private void OnDestroy()
        {
            this.gameService.Reference.OnGameInitializedEvent -= this.OnGameInitialized;
            this.gameService.Reference.OnGameTerminatedEvent -= this.OnGameTerminated;
        }

        private void OnGameInitialized()
        {
            this.gameService.Reference.OnLocalPlayerEndTurnEvent += this.OnLocalPlayerEndTurn;
            this.timerService.Reference.LocalPlayerTimerEnded += this.OnLocalPlayerTimerEnded;
            this.timerService.Reference.LocalPlayerTimerExtended += this.OnLocalPlayerTimerExtended;

            var gameResultQueue = this.gameService.Reference.GameResultQueue;
            gameResultQueue.AddResultListener<ResultQueueFinished>(this.OnResultQueueFinished);
            // The filters pass only results about the local player, or about cards that player
            // owns.
            gameResultQueue.AddResultListener<TurnStarted>(this.OnTurnStarted, this.IsPlayerMe);
            gameResultQueue.AddResultListener<CardDiscarded>(this.OnPlayerCardDiscarded, this.IsOwnedByMe);

            for (int i = 0; i < this.gameService.Reference.LocalPlayer.Hand.Count; i++)
            {
                // AddNewCardFromDeck skips visuals that are already in the hand, so a repeated
                // initialization does not add duplicates.
                this.AddNewCardFromDeck(this.visualsManager.Reference.GetPersistentCardVisuals(this.gameService.Reference.LocalPlayer.Hand[i]));
            }

            // The hand starts dimmed and waits for the local player's turn.
            this.DeactivateHand();
        }

        private void OnGameTerminated()
        {
            this.gameService.Reference.OnLocalPlayerEndTurnEvent -= this.OnLocalPlayerEndTurn;
            this.timerService.Reference.LocalPlayerTimerEnded -= this.OnLocalPlayerTimerEnded;
            this.timerService.Reference.LocalPlayerTimerExtended -= this.OnLocalPlayerTimerExtended;

            this.Cleanup();
        }

        private Boolean IsOwnedByMe(ICardResult gameResult)
        {
            return gameResult.Owner == this.gameService.Reference.LocalPlayer;
        }

        private Boolean IsPlayerMe(IPlayerResult gameResult)
        {
            return gameResult.Player == this.gameService.Reference.LocalPlayer;
        }

        private void OnResultQueueFinished(ResultQueueFinished gameResult)
        {
            if (this.playersTurn && this.playerHasTime)
            {
                this.ActivateHand();
            }
        }

        private void OnTurnStarted(TurnStarted gameResult, Action finishTask)
        {
            this.playersTurn = true;
            this.playerHasTime = true;

            // The turn-start result is reported finished only after a 3-second wait. The hand
            // itself activates later, on ResultQueueFinished.
            Routine.WaitForSeconds(3, finishTask);
        }

        private void OnPlayerCardDiscarded(CardDiscarded gameResult, Action finishTask)
        {
            // The match compares each visual's Item with the discarded card. finishTask is called
            // whether or not a match is found.
            var match = this.cardsInHand.Find(v => v.Item == gameResult.Card);
            if (match != null)
            {
                this.RemoveFromHand(match);
                this.controller.RemoveCard(match);
            }

            finishTask();
        }

        private void OnLocalPlayerEndTurn()
        {
            this.DeactivateHand();
            this.playersTurn = false;
        }

        private void OnLocalPlayerTimerEnded()
        {
            this.DeactivateHand();
            this.playerHasTime = false;
        }

        private void OnLocalPlayerTimerExtended()
        {
            // Restoring the time flag does not re-activate the hand by itself. That happens on the
            // next ResultQueueFinished or PutBackInHand.
            this.playerHasTime = true;
        }

        private void ActivateHand()
        {
            this.canvasGroup.DOFade(1, 0.2f);

            for (int i = 0; i < this.gameService.Reference.LocalPlayer.Hand.Count; i++)
            {
                // Highlights are set on the player's model hand, not on cardsInHand.
                this.gameService.Reference.LocalPlayer.Hand[i].SetHighlightActive(true);
            }

            this.isHandActive = true;
            // Re-lays out every card, so cards that were being previewed return to their slots.
            this.ReorderCards(null);
        }

        public void DeactivateHand()
        {
            // An inactive hand stays visible at 60% opacity.
            this.canvasGroup.DOFade(0.6f, 0.2f);

            for (int i = 0; i < this.gameService.Reference.LocalPlayer.Hand.Count; i++)
            {
                this.gameService.Reference.LocalPlayer.Hand[i].SetHighlightActive(false);
            }

            this.isHandActive = false;
            this.ReorderCards(null);
        }

        private void OnBinAvailabilityChange(Boolean available)
        {
            if (available)
            {
                this.handAnchor.transform.DOLocalMove(this.binAvailablePosition, 0.3f);
                this.handAnchor.transform.DOScale(this.binAvailableScale, 0.3f);
            }
            else
            {
                this.handAnchor.transform.DOLocalMove(this.handPosition, 0.3f);
                this.handAnchor.transform.DOScale(1, 0.3f);
            }
        }

        /// <summary>
        /// cardIndex indexes the local player's model hand.
        /// </summary>
        public void SetHighlightActive(Int32 cardIndex, Boolean active)
        {
            this.gameService.Reference.LocalPlayer.Hand[cardIndex].SetHighlightActive(active);
        }

        public void DisplayCardAt(Int32 cardIndex, RectTransform position)
        {
            // Here, unlike SetHighlightActive, cardIndex indexes cardsInHand, which is the visual
            // order.
            this.cardsInHand[cardIndex].AnimateTo(0.1f, position, Vector3.zero, Vector3.one * 1.3f);
        }

        private void DisplayCard(CardVisuals visuals)
        {
            // Converts the card's world position into the display anchor's space and clamps x to
            // the anchor's width. With a width of 1000, a card at local x 700 is shown at 500. The
            // card is enlarged to 1.3.
            var pos = this.cardDisplayAnchor.InverseTransformPoint(visuals.transform.position);
            var x = Mathf.Clamp(pos.x, -this.cardDisplayAnchor.rect.width / 2, this.cardDisplayAnchor.rect.width / 2);
            visuals.AnimateTo(0.3f, this.cardDisplayAnchor, new Vector3(x, 0, 0), Vector3.one * 1.3f);
        }

        private void OnCardPointerDown(CardVisuals visuals, PointerEventData pointerData)
        {
            if (currentPointer != -1)
            {
                return;
            }

            // The first pointer claims the hand until its pointer-up or drag-end clears the id. An
            // active hand starts a drag; an inactive one only previews the card.
            this.currentPointer = pointerData.pointerId;

            if (this.isHandActive)
            {
                this.BeginDrag(visuals, pointerData);
            }
            else
            {
                this.DisplayCard(visuals);
            }
        }

        private void OnCardDragEnd(CardVisuals visuals, PointerEventData pointerData)
        {
            if (pointerData.pointerId != currentPointer)
            {
                return;
            }
            // Only the pointer that claimed the hand can release it.
            this.currentPointer = -1;
        }

        private void OnCardPointerUp(CardVisuals visuals, PointerEventData pointerData)
        {
            if (pointerData.pointerId != currentPointer)
            {
                return;
            }
            this.currentPointer = -1;

            if (!this.isHandActive)
            {
                // A card previewed while the hand is inactive is returned to its slot on release.
                this.ReorderCards(null);
            }
        }

        private void BeginDrag(CardVisuals visuals, PointerEventData pointerData)
        {
            // RemoveFromHand runs first, so lastRemovedIndex holds the card's slot for a later
            // PutBackInHand. It also lays out the remaining cards again.
            this.RemoveFromHand(visuals);
            this.DeactivateHand();

            this.controller.CardDragPointer.StartDrag(visuals, pointerData);
            DoneButtonController.instance.ChangeButtonState(DoneButtonController.ButtonState.ActionsNonInteractive);
        }

        public void AddNewCardFromDeck(CardVisuals cardVisuals)
        {
            if(this.cardsInHand.Contains(cardVisuals))
            {
                return;
            }

            // The card starts 800 units left of the hand anchor, so it slides in to its slot.
            cardVisuals.ShowAt(this.handAnchor, Vector3.left * 800, this.cardSizeInHand);
            this.AddNewCard(cardVisuals, 0.5f);
        }

        public void AddNewCard(CardVisuals cardVisuals, float duration = 0.5f)
        {
            this.cardsInHand.Add(cardVisuals);

            var d = duration;
            // The card is appended to the right end, and all cards move to their new positions
            // over the given duration.
            this.ReorderCards(null, d);

            this.AddCardListeners(cardVisuals);
            cardVisuals.Display();
        }

        public void RemoveFromHand(CardVisuals cardVisuals)
        {
            // Only the pointer-down and pointer-up handlers are removed. The end-drag handler
            // stays attached, so a card being dragged out of the hand can still clear
            // currentPointer when its drag ends.
            this.RemoveCardListeners(cardVisuals);

            var index = this.cardsInHand.IndexOf(cardVisuals);
            if (index >= 0)
            {
                this.lastRemovedIndex = index;
                this.cardsInHand.RemoveAt(index);
                this.ReorderCards(null);
            }
        }

        public void PutBackInHand(CardVisuals cardVisuals, Single? xPosition = null)
        {
            if(xPosition != null)
            {
                this.cardsInHand.Add(cardVisuals);
                // When xPosition is given, its value itself is not read. The list is sorted by
                // each card's current world x, so the dropped card falls between its neighbors.
                // With cards at x -100 and 150 and a drop at 20, it ends up at index 1.
                this.cardsInHand.Sort((x, y) => x.transform.position.x.CompareTo(y.transform.position.x));
            }
            else
            {
                // This needs an earlier RemoveFromHand. With lastRemovedIndex at -1, List.Insert
                // throws ArgumentOutOfRangeException.
                this.cardsInHand.Insert(this.lastRemovedIndex, cardVisuals);
                this.lastRemovedIndex = -1;
            }

            if (this.playersTurn && this.playerHasTime)
            {
                ActivateHand();
            }
            
            this.AddCardListeners(cardVisuals);

            this.ReorderCards(null);
            
            DoneButtonController.instance.UpdateButtonState();
        }

        public void ReorderCards(Int32? singleUpdateIndex = null, Single duration = 0.3f)
        {
            var targetPos = Vector3.zero;

            var startIndex = singleUpdateIndex == null ? 0 : (Int32)singleUpdateIndex;
            var endIndex = singleUpdateIndex == null ? this.cardsInHand.Count : startIndex + 1;

            for (int i = startIndex; i < endIndex; i++)
            {
                // Centers the row on the anchor. For 3 cards with an offset of 265, the x values
                // are -265, 0 and 265. For 4 cards they are -397.5, -132.5, 132.5 and 397.5. A
                // single update still uses the full count, so that card lands in its usual slot.
                targetPos.x = i * this.tileOffset - this.cardsInHand.Count / 2.0f * this.tileOffset + this.tileOffset / 2.0f;

                var cardVisuals = this.cardsInHand[i];
                cardVisuals.Display();
                cardVisuals.AnimateTo(duration, this.handAnchor, targetPos, Vector3.one * this.cardSizeInHand, true, CardVisuals.Size.Small);
            }
        }

        private void AddCardListeners(CardVisuals cardVisuals)
        {
            // Removing each handler before adding it keeps repeated calls from subscribing it
            // twice. Removing a handler that is not attached does nothing.
            cardVisuals.OnPointerDownEvent -= this.OnCardPointerDown;
            cardVisuals.OnPointerDownEvent += this.OnCardPointerDown;

            cardVisuals.OnEndDragEvent -= this.OnCardDragEnd;
            cardVisuals.OnEndDragEvent += this.OnCardDragEnd;
            cardVisuals.OnPointerUpEvent -= this.OnCardPointerUp;
            cardVisuals.OnPointerUpEvent += this.OnCardPointerUp;
        }

        private void RemoveCardListeners(CardVisuals cardVisuals)
        {
            cardVisuals.OnPointerDownEvent -= this.OnCardPointerDown;
            cardVisuals.OnPointerUpEvent -= this.OnCardPointerUp;
        }

        private void Cleanup()
        {
            // The loop walks backwards because RemoveFromHand shrinks the list. Each removal also
            // lays out the remaining cards again.
            for (int i = this.cardsInHand.Count - 1; i >= 0; i--)
            {
                var cardVisuals = this.cardsInHand[i];
                this.RemoveFromHand(cardVisuals);
            }

            this.cardsInHand.Clear();

            this.visualsManager.Reference.ReleaseAllCardVisuals();
        }
    }
}
