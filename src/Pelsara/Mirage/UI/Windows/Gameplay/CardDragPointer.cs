/*
 * Lets the player drag a card out of the hand and drop it on the field, in the bin or back in the
 * hand. StartDrag moves this pointer object under the cursor, animates the card to follow it and
 * picks a targeted or non-targeted drag visualization. It also subscribes to the card's drag and
 * pointer-up events and to the bin and field dropboxes, whose enter and exit handlers record the
 * region under the card in currentDragOver. Pointer-up resolves the drop from that region, and a
 * per-frame routine tilts the pointer by its lag. Controller must be set before StartDrag. Turn
 * end, timer expiry, a starting result queue, focus changes and pause all route to CancelDrag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Timers;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Generic;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Promises;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
	public class CardDragPointer : MonoBehaviour, IOnWindowInitialized
	{
		public event Action<CardVisuals, PointerEventData> OnCardDragBegin;
		/// <summary>
		/// The flag is true when the drag ended by pointer-up or pause, whatever region it was
		/// over, and false when it was cancelled.
		/// </summary>
		public event Action<CardVisuals, bool> OnCardDragEnd;

		private const string NOT_ENOUGH_MANA = "not-enough-mana";
		private const string NO_TARGET = "no-target";
		[SerializeField] private CardVisualsDropbox fieldDropBox;
		[SerializeField] private TargetCardDragVisualization unitCardDrag;
		[SerializeField] private NonTargetSpellDragVisualization nonTargetSpellDrag;

		[SerializeField] private AudioGroup pickCardAudio;
		[SerializeField] private AudioGroup playCardAudio;
		
		/// <summary>
		/// The region under the dragged card. Only the dropbox enter and exit handlers change it,
		/// and StartDrag resets it to Hand.
		/// </summary>
		private enum DragOver { Hand, Field, Bin }
		
		private ServiceReference<IGameService> gameService;
		private ServiceReference<TimerService> timerService;
		private ServiceReference<IWindowService> windowService;
		private ServiceReference<IGrid> grid;
		private ServiceReference<GameplayMessageService> messageService;
		private ServiceReference<ILocalizationService> localizationService;
		private GameResultQueue resultQueue => gameService.Reference.GameResultQueue;
		
		private PlayerCardVisualsController controller;

		public PlayerCardVisualsController Controller
		{
			set { controller = value; }
			get { return controller; }
		}

		private CardVisuals draggedCard;
		private ICardDragVisualization cardDragVisualization;
		private DragOver currentDragOver;

		[SerializeField] private float pointerRotationSmoothness = 0.1f;

		private RectTransform rectTransform;
		private RectTransform parentRectTransform;

        public void OnWindowInitialized(Window window)
		{
			rectTransform = GetComponent<RectTransform>();
			// The parent's rect is the plane that screen points are projected onto, so this object
			// needs a RectTransform parent.
			parentRectTransform = rectTransform.parent.GetComponent<RectTransform>();
			
			// The field dropbox stays inactive outside a drag, so it only raises enter and exit
			// while a card is held.
			fieldDropBox.gameObject.SetActive(false);
			
			gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
		}

		private void OnDestroy()
		{
			gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent -= OnGameTerminated;
		}

		private void OnGameInitialized()
		{
			gameService.Reference.OnLocalPlayerEndTurnEvent += OnLocalPlayerEndTurn;
			timerService.Reference.LocalPlayerTimerEnded += OnLocalPlayerTimedOut;

			// The filter limits the listener to TurnEnded results for the local player.
			gameService.Reference.GameResultQueue.AddResultListener<TurnEnded>(
				OnTurnEnded, result => result.Player == gameService.Reference.LocalPlayer);
		}
		
		private void OnGameTerminated()
		{
			gameService.Reference.OnLocalPlayerEndTurnEvent -= OnLocalPlayerEndTurn;
			timerService.Reference.LocalPlayerTimerEnded -= OnLocalPlayerTimedOut;
		}

		private void OnTurnEnded(TurnEnded gameResult)
		{
			CancelDrag();
		}

		private void OnLocalPlayerTimedOut()
		{
			CancelDrag();
		}

		private void OnLocalPlayerEndTurn()
		{
			CancelDrag();
		}

		public void StartDrag(CardVisuals visuals, PointerEventData pointerData)
		{
			if (pickCardAudio != null)
			{
				pickCardAudio.PlayRandom();
			}
			
			draggedCard = visuals;

			Vector3 dragPosition = GetPointerPosition();
			
			SetPointerPosition(dragPosition);
			// Seeding the smoothed position with the current position makes the first frame's lag
			// zero, so the card does not start tilted.
			pointerSmoothPosition = transform.position;
			
			AnimateToTransform(visuals);

			Card card = visuals.Item as Card;
			// Cards that need no target use the non-target spell visualization, which is given the
			// card's visuals. Every other card uses unitCardDrag.
			if (!card.NeedsTarget())
			{
				cardDragVisualization = nonTargetSpellDrag;
				nonTargetSpellDrag.SetCardDragVisuals(card.Visuals);
			}
			else
			{
				cardDragVisualization = unitCardDrag;
			}
			
			cardDragVisualization.OnBeginDrag(dragPosition, draggedCard);
			
			draggedCard.OnDragEvent += OnCardDragEvent;
		    draggedCard.OnPointerUpEvent += OnCardEndDragEvent;

			controller.BinController.Dropbox.OnItemDragEnter += OnBinDropboxEnter;
			controller.BinController.Dropbox.OnItemDragExit += OnBinDropboxExit;

			fieldDropBox.gameObject.SetActive(true);
			fieldDropBox.OnItemDragEnter += OnFieldDropboxEnter;
			fieldDropBox.OnItemDragExit += OnFieldDropboxExit;

			// Any result queue that starts during the drag cancels it.
			resultQueue.AddResultListener<ResultQueueStarted>(OnResultQueueStarted);
			
			cardPhysicsUpdate = Routine.Update(this, UpdateCardPhysics);
			
			DispatchOnCardDragBegin(pointerData);

			currentDragOver = DragOver.Hand;
		}

		public void AnimateToTransform(CardVisuals visuals)
		{
			// Over 0.2 seconds the card moves to this transform, offset 520 units up, scaled to
			// 1.3 and shown at Big size.
			visuals.AnimateTo(.2f, transform, Vector3.up * 520f, Vector3.one * 1.3f, false, CardVisuals.Size.Big);
		}

		private void OnCardDragEvent(CardVisuals visuals, PointerEventData pointerData)
		{	
			Vector3 dragPosition = GetPointerPosition();
			
			SetPointerPosition(dragPosition);
			
			cardDragVisualization.OnDrag(dragPosition, draggedCard);
		}

		private void SetPointerPosition(Vector3 dragPosition)
		{
			// The padding comes from screen height but only clamps x. For example, on 1920x1080
			// the padding is 172.8, so x stays within 172.8 to 1747.2.
			float xPositionPadding = Screen.height * 0.16f;
			
			dragPosition.x = Mathf.Clamp(dragPosition.x, xPositionPadding, Screen.width - xPositionPadding);

			Vector3 worldPosition = GetPointerWorldPosition(dragPosition);

			transform.position = worldPosition;
		}

		private Vector3 GetPointerWorldPosition(Vector3 dragPosition)
		{
			Vector3 worldPosition;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(parentRectTransform, dragPosition, windowService.Reference.UICamera, out worldPosition);
			return worldPosition;
		}

		
		
		private void OnApplicationPause()
		{
			if (draggedCard == null)
			{
				return;
			}

			// A pause resolves the drag as a release with null pointer data rather than cancelling
			// it.
			OnCardEndDragEvent(draggedCard, null);
		}

		private void OnCardEndDragEvent(CardVisuals visuals, PointerEventData pointerData)
		{
			// On Field the card is played through DropCardOnField. On Hand it is returned at the
			// pointer's world x so it lands near the release point. Bin has no case here.
			switch (currentDragOver)
			{
				case DragOver.Field:
					StatusWindow.Show(DropCardOnField(visuals), false);
					break;
					
				case DragOver.Hand:
					float xPosition = GetPointerWorldPosition(GetPointerPosition()).x;

					controller.HandVisualsController.PutBackInHand(visuals, xPosition);
					break;
			}
			
			// The end event must be dispatched before DragCleanup, because DragCleanup clears
			// draggedCard, which listeners receive.
			DispatchOnCardDragEnd(true);
			DragCleanup();
			cardDragVisualization.Cancel();
		}

		public IPromise DropCardOnField(CardVisuals visuals)
		{
			// If PlayCard fails, the card goes back to the hand. The Then continuation plays the
			// play sound and removes the card from the controller.
			return cardDragVisualization.PlayCard(visuals).Catch(exc =>
				{
					controller.HandVisualsController.PutBackInHand(visuals);
				}).Then(() =>
				{
					if (playCardAudio != null)
					{
						playCardAudio.PlayRandom();
					}
					controller.RemoveCard(visuals);
				});
		}
		
		/// <summary>
		/// Undoes every subscription StartDrag made. It dereferences draggedCard and
		/// cardPhysicsUpdate, so it only runs while a drag is active.
		/// </summary>
		private void DragCleanup()
		{
			cardPhysicsUpdate.Stop();
			
			draggedCard.OnDragEvent -= OnCardDragEvent;
			draggedCard.OnPointerUpEvent -= OnCardEndDragEvent;
			draggedCard = null;

			controller.BinController.Dropbox.OnItemDragEnter -= OnBinDropboxEnter;
			controller.BinController.Dropbox.OnItemDragExit -= OnBinDropboxExit;

			fieldDropBox.OnItemDragEnter -= OnFieldDropboxEnter;
			fieldDropBox.OnItemDragExit -= OnFieldDropboxExit;
			fieldDropBox.gameObject.SetActive(false);

			resultQueue.RemoveResultListener<ResultQueueStarted>(OnResultQueueStarted);
		}
		
		Routine cardPhysicsUpdate;
		private Vector3 pointerSmoothPosition;
		private Vector3 smoothPointerVelocity;

		private void UpdateCardPhysics()
		{
			// The smoothed position trails the real one by about pointerRotationSmoothness
			// seconds. The gap acts as velocity. For example, a lag of (2,0,0) gives a rotation of
			// (0,-24,10) degrees, and when the pointer stops the gap decays and the card levels
			// out.
			pointerSmoothPosition = Vector3.SmoothDamp(pointerSmoothPosition, transform.position, ref smoothPointerVelocity, pointerRotationSmoothness);

			Vector3 screenVelocity = transform.position - pointerSmoothPosition;
					
			transform.rotation = Quaternion.Euler(new Vector3(screenVelocity.y * 15f, -screenVelocity.x * 12f, screenVelocity.x * 5f));
		}
		
		private void OnBinDropboxEnter(PointerEventData eventData, CardVisuals cardVisuals)
		{
			currentDragOver = DragOver.Bin;
			// Over the bin, the card shrinks to 0.7 at the bin anchor, with no graphics size.
			cardVisuals.AnimateTo(.2f, controller.BinController.CardAnchor, scale: Vector3.one * .7f,
			graphicsSize:CardVisuals.Size.None);
		}
		private void OnBinDropboxExit(PointerEventData eventData, CardVisuals cardVisuals)
		{
			currentDragOver = DragOver.Hand;
			AnimateToTransform(cardVisuals);
		}

		private void OnFieldDropboxEnter(PointerEventData eventData, CardVisuals cardVisuals)
		{
			currentDragOver = DragOver.Field;
			Card card = (Card)cardVisuals.Item;
			// For an unplayable card, a localized message with the cost is shown if the mana cost
			// exceeds current mana, otherwise the NO_TARGET key is shown. The drag is then
			// cancelled and OnFieldEnter never runs.
			if (!card.IsCardPlayable())
			{
				
				if(card.ManaCost > gameService.Reference.LocalPlayer.CurrentMana)
				{
					messageService.Reference.Show(string.Format(localizationService.Reference.GetString(NOT_ENOUGH_MANA), card.ManaCost), false);	
				}
				else
				{
					messageService.Reference.Show(NO_TARGET, true);
				}
				CancelDrag();

				return;
			}
			cardDragVisualization.OnFieldEnter(cardVisuals);
		}
		
		private void OnFieldDropboxExit(PointerEventData eventData, CardVisuals cardVisuals)
		{
			currentDragOver = DragOver.Hand;
			cardDragVisualization.OnFieldExit(this, cardVisuals);
		}
		
		private void OnResultQueueStarted(ResultQueueStarted gameResult)
		{
			CancelDrag();
		}

		/// <summary>
		/// Does nothing when no card is dragged, so overlapping triggers such as turn end plus
		/// timeout are harmless. The end event fires before cleanup so draggedCard is still set for
		/// listeners.
		/// </summary>
		public void CancelDrag()
		{
			if (draggedCard == null)
			{
				return;
			}
			
			controller.HandVisualsController.PutBackInHand(draggedCard);
			DispatchOnCardDragEnd(false);

			cardDragVisualization.Cancel();
			DragCleanup();
		}
		
		private Vector3 GetPointerPosition()
		{
			Touch touch = CurrentTouch;
            
			Vector3 dragPosition = Input.mousePosition;

			// While the first touch is active, the point is raised by the touch radius plus 20 so
			// the card sits above the finger; a radius of 30 lifts it 50. With no touches,
			// CurrentTouch is a default Touch whose phase is Began and radius 0, so the point is
			// still raised by 20.
			if (touch.phase == TouchPhase.Began ||
			    touch.phase == TouchPhase.Stationary ||
			    touch.phase == TouchPhase.Moved)
			{
				dragPosition = Input.mousePosition + Vector3.up*(touch.radius + 20);
			}

			return dragPosition;
		}

		private void OnApplicationFocus(bool paused)
		{
			// Any focus change, gained or lost, cancels an active drag.
			if (draggedCard != null)
			{
				CancelDrag();
			}
		}

		private void OnApplicationPause(bool paused)
		{
			if (draggedCard != null)
			{
				CancelDrag();
			}
		}

		private void DispatchOnCardDragBegin(PointerEventData pointerData)
		{
			if (OnCardDragBegin != null)
			{
				OnCardDragBegin(draggedCard, pointerData);
			}
		}

		private void DispatchOnCardDragEnd(bool played)
		{
			if (OnCardDragEnd != null)
			{
				OnCardDragEnd(draggedCard, played);
			}
		}
		
		private Touch CurrentTouch
        {
        	get
        	{
        		// Returns a default Touch when the screen has no touches, otherwise the first
        		// touch.
        		if (Input.touchCount == 0)
        		{
        			return new Touch();
        		}

        		return Input.GetTouch(0);
        	}
        }
	}
}
