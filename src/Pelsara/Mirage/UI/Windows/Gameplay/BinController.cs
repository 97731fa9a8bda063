/*
 * Controls the recycle bin shown while the local player drags a card. When a drag begins on a card
 * that the game options allow to be recycled, the dropbox appears and is sized from the pointer,
 * and it opens while the card hovers over it. Dropping the card asks the game service to recycle
 * it. Availability is switched on at each turn start and off after a drop, and changes are
 * reported through OnAvailabilityChange.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Generic;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{

	public class BinController : MonoBehaviour, IOnWindowInitialized
	{
		
		#region Editor
		
		[SerializeField] private CardVisualsDropbox dropbox;

		[SerializeField] private Transform cardAnchor;

		[SerializeField] private Animator binAnimator;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Bool)]
		private string availableBool;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Bool)]
		private string shownBool;
		
		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Bool)]
		private string openBool;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string insertCardTrigger;
		
		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Bool)]
		private string extractCardBool;

		[SerializeField]
		private AudioGroup enterAudio;

		[SerializeField]
		private AudioGroup dropAudio;
		
		#endregion
		
		#region Members
		
		private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();

		public event Action<bool> OnAvailabilityChange;
		
		private PlayerCardVisualsController controller;
		
		private bool available;

		private RectTransform dropboxRectTransform;
		private float originalDropboxWidth;

		/// <summary>
		/// When false, drags do not show the bin and SetAvailable always reports unavailable.
		/// </summary>
		private bool enabled = true;

		private Routine recycleRoutine;

		#endregion	

		#region Properties
		
		public CardVisualsDropbox Dropbox { get { return dropbox; } }
		
		public Transform CardAnchor { get { return cardAnchor; } }
		
		public PlayerCardVisualsController Controller
		{
			get { return controller;}
			set { controller = value;}
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Controller must be assigned before this runs, because its drag pointer is subscribed
		/// here; the dropbox width is cached for Show.
		/// </summary>
		public void OnWindowInitialized(Window window)
		{
			gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
			
			dropbox.OnItemDragEnter += OnItemDragEnter;
			dropbox.OnItemDragExit += OnItemDragExit;

			dropbox.OnDropEvent += OnCardDroppedInBin;

			controller.CardDragPointer.OnCardDragBegin += OnCardDragBegin;
			
			gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;

			dropboxRectTransform = dropbox.GetComponent<RectTransform>();
			originalDropboxWidth = dropboxRectTransform.sizeDelta.x;
		}

		private void OnDestroy()
		{
			gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent -= OnGameTerminated;
		}
		
		private void OnGameInitialized()
		{
			GameResultQueue resultQueue = gameService.Reference.GameResultQueue;

			// Only results for cards owned by the local player are handled.
			resultQueue.AddResultListener<CardRecycled>(OnCardRecycled, (CardRecycled result) => { return result.Card.Owner == gameService.Reference.LocalPlayer; });
			resultQueue.AddResultListener<TurnStarted>(OnTurnStarted);
			
			dropbox.gameObject.SetActive(false);
		}

		private void OnTurnStarted(TurnStarted gameResult, Action finishTask)
		{
			// Completes the result after 0.1 seconds rather than at once.
			Routine.WaitForSeconds(0.1f, finishTask);
            SetAvailable(true);
        }
		
		private void OnCardRecycled(CardRecycled gameResult, Action finish)
		{
			// If recycleRoutine is null the result finishes at once; otherwise it finishes when
			// that routine ends.
			if(recycleRoutine == null)
			{
				finish();
				return;
			}
			
			recycleRoutine.OnEndedEvent += finish;
		}

		private void OnCardDragBegin(CardVisuals cardVisuals, UnityEngine.EventSystems.PointerEventData pointerData)
		{
			// Ignored when the bin is disabled or the options forbid recycling this card, so no
			// drag-end handler is added either.
			if(!enabled || !gameService.Reference.Options.CanRecycleCard(cardVisuals.Item as Card))
			{
				return;
			}
			Show(pointerData);
			// Paired with the removal in OnCardDragEnd, so each accepted drag holds one
			// subscription.
			controller.CardDragPointer.OnCardDragEnd += OnCardDragEnd;
		}
		
		private void OnCardDragEnd(CardVisuals cardVisuals, bool played)
		{
			Hide();
			controller.CardDragPointer.OnCardDragEnd -= OnCardDragEnd;
		}
		
		bool IsOwnedByMe(ICardResult gameResult)
		{
			return gameResult.Owner == gameService.Reference.LocalPlayer;
		}
		
		private void OnGameTerminated()
		{
			Hide();	
			// Also unsubscribes in case the game ends during a drag.
			controller.CardDragPointer.OnCardDragEnd -= OnCardDragEnd;
		}

        private void OnItemDragEnter(UnityEngine.EventSystems.PointerEventData eventData, CardVisuals cardVisuals)
		{
			if(enterAudio != null)
			{
				enterAudio.PlayRandom();
			}
			binAnimator.SetBool(openBool, true);
		}

        private void OnItemDragExit(UnityEngine.EventSystems.PointerEventData eventData, CardVisuals cardVisuals)
		{
			binAnimator.SetBool(openBool, false);
		}
		
		public void Show(UnityEngine.EventSystems.PointerEventData pointerData)
		{
			binAnimator.SetBool(shownBool, true);

			dropbox.gameObject.SetActive(true);
			
			Vector2 pointerLocalPosition;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(dropboxRectTransform, pointerData.position, pointerData.pressEventCamera, out pointerLocalPosition);
			// Width is the pointer's local x minus 100, capped at the original width and at least
			// 88. For example, with an original width of 300, x 250 gives 150 and x 150 gives 88.
			float width = Mathf.Max(Mathf.Min(originalDropboxWidth,pointerLocalPosition.x - 100f), 88f);
			dropboxRectTransform.sizeDelta = new Vector2(width, dropboxRectTransform.sizeDelta.y);
		}

		public void Hide()
		{
			binAnimator.SetBool(shownBool, false);
			binAnimator.SetBool(openBool, false);
			// The dropbox is deactivated one frame later, after the animator bools are cleared.
			Routine.WaitForNumberOfFrames(1, () => dropbox.gameObject.SetActive(false));
		}
		
		public void InsertCard()
		{
			binAnimator.SetTrigger(insertCardTrigger);
		}
		
		public void ShowExtractCard()
		{
			binAnimator.SetBool(extractCardBool, true);
		}
		
		public void HideExtractCard()
		{
			binAnimator.SetBool(extractCardBool, false);
		}

        private void OnCardDroppedInBin(UnityEngine.EventSystems.PointerEventData eventData, CardVisuals visuals)
		{
			if(dropAudio != null)
			{
				dropAudio.PlayRandom();
			}
			Card card = visuals.Item as Card;
			
			// On failure the card visuals go back to the hand; the Then callback removes them from
			// the controller.
			IPromise promise = gameService.Reference.RecycleCard(card)
				.Catch((Exception exc) => controller.HandVisualsController.PutBackInHand(visuals))
				.Then(() =>	controller.RemoveCard(visuals));
			
			// The local player's recycle is applied at once, without waiting for the promise.
			gameService.Reference.LocalPlayer.RecycleCard(card);
			StatusWindow.Show(promise);

			// The bin stays unavailable until the next TurnStarted result sets it back.
			SetAvailable(false);
		}
		
		public void SetAvailable(bool available)
		{
			// The parameter shadows the field: it is first combined with enabled, and the animator
			// always gets the new value. The stored field and the event change only when the value
			// differs.
			available = available && enabled;
			binAnimator.SetBool(availableBool, available);
			if(this.available != available)
			{
				if(OnAvailabilityChange != null)
				{
					OnAvailabilityChange(available);
				}
				this.available = available;
			}
		}

		#endregion

	}
}
