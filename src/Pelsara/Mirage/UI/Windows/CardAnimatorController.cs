/*
 * Drives a card Animator through triggers chosen in the inspector: a preview trigger on setup, a
 * reveal trigger, and a fuse trigger. After the fuse trigger it waits for the fuse state to
 * finish, then dispatches the callback that PlayFuse stored. OnHighlightPeek forwards to the
 * highlight controller to update the card level.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Mirage.Client.Cards;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows
{
	public class CardAnimatorController : MonoBehaviour
	{
		[SerializeField] 
		private Animator cardAnimator;
		
		[AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		[SerializeField]
		private string showCardTrigger;
		
		[AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		[SerializeField] 
		private string showPreviewTrigger;
		
		[AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		[SerializeField]
		private string fuseTrigger;
		
		[AnimatorState]
		[SerializeField]
		private string fuseState;

		[SerializeField] 
		private HighlightAnimatorController highlightAnimatorController;

		/// <summary>
		/// Holds the callback from the latest PlayFuse; a second PlayFuse before the first finishes
		/// replaces it.
		/// </summary>
		private Action callback;
		
		public void Setup(CollectionCard targetCard)
		{
			cardAnimator.SetTrigger(showPreviewTrigger);
		}

		public void ShowCard()
		{
			cardAnimator.SetTrigger(showCardTrigger);
		}

		public void PlayFuse(Action onCompleteCallback)
		{
			cardAnimator.SetTrigger(fuseTrigger);
			
			cardAnimator.WaitForStateFinish(fuseState, OnFuseAnimationComplete);

			callback = onCompleteCallback;
		}

		private void OnFuseAnimationComplete()
		{
			callback.Dispatch();
		}

		public void OnHighlightPeek()
		{
			highlightAnimatorController.UpdateCardLevel();
		}
	}
}
