/*
 * Base for a collection card view that fires Animator triggers to show a card or slide it in or
 * out to the left or right, and flags cards shown for the first time. AnimateIn and AnimateOut
 * return a Routine that waits for the matching finish state. ShowNewBanner keeps the last seen
 * target experience per card id in DataStorage, so the new banner appears only when nothing was
 * stored yet; release and reset hide both banners.
 */
using System;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Data;
using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
	public abstract class AnimatedCollectionCardVisualizer : DataVisualizer<CollectionCard>
	{
		private ServiceReference<ICardCollectionManager> collectionManager;

		[SerializeField]
		private Animator animator;

		[AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		[SerializeField] 
		private string showTrigger;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string inLeftTrigger;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string outLeftTrigger;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string inRightTrigger;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string outRightTrigger;

		[SerializeField, AnimatorState]
		private string inLeftFinishState;

		[SerializeField, AnimatorState]
		private string outLeftFinishState;

		[SerializeField, AnimatorState]
		private string inRightFinishState;

		[SerializeField, AnimatorState]
		private string outRightFinishState;

		[SerializeField]
		private GameObject newBanner;

		[SerializeField]
		private GameObject newCopiesBanner;

		protected event Action<CollectionCard> onCardClickEvent;
		/// <summary>
		/// Assigning replaces every existing handler of the event rather than adding one.
		/// </summary>
		public Action<CollectionCard> OnCardClickedEvent
		{
			get { return onCardClickEvent; }
			set
			{
				onCardClickEvent = value;
			}
		}

		public Routine AnimateIn(bool left)
		{
			// The trigger is handed to OnInitialisation, unlike AnimateOut, which sets its trigger
			// directly.
			animator.OnInitialisation(delegate
			{
				animator.SetTrigger(left ? inLeftTrigger : inRightTrigger);
			});

			return animator.WaitForStateFinish(left ? inLeftFinishState : inRightFinishState);
		}

		public Routine AnimateOut(bool left)
		{
			animator.SetTrigger(left ? outLeftTrigger : outRightTrigger) ;

			return animator.WaitForStateFinish(left ? outLeftFinishState : outRightFinishState);
		}

		public void Show()
		{
			animator.OnInitialisation(delegate
			{
				animator.SetTrigger(showTrigger);
			});
			ShowNewBanner();
		}

		protected override void OnDisplay()
		{
			ShowNewBanner();
		}

		private void ShowNewBanner()
		{
			CollectionCard card = collectionManager.Reference.GetCard(Item.CardId);

			if (card == null)
			{
				return;
			}

			// -1 is the default when the card id has no stored value; storing the current
			// experience right after means the banner shows only on the first display.
			int prevExperience = DataStorage<string>.GetData(card.CardId, -1);
			int currExperience = card.TargetExperience;
			DataStorage<string>.SetData(card.CardId, currExperience);

			newBanner.SetActive(prevExperience < 0);
		}

		protected override void OnRelease()
		{
			newBanner.SetActive(false);
			newCopiesBanner.SetActive(false);
		}

		protected override void OnReset()
		{
			newBanner.SetActive(false);
			newCopiesBanner.SetActive(false);
		}
	}
}
