/*
 * Coordinates the card and highlight animators for a fuse. Setup passes the target card to both.
 * PlayFuseAnimation plays the optional audio, then starts both fuse animations together: the
 * highlight signals when the card can be replaced and the card animator signals the end.
 */
using System;
using Pelsara.Framework.Audio;
using Pelsara.Mirage.Client.Cards;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows
{
	public class CardFuseAnimatorController : MonoBehaviour
	{
		[SerializeField]
		private CardAnimatorController cardAnimatorController;
		
		[SerializeField]
		private HighlightAnimatorController highlightAnimatorController;

		[SerializeField] 
		private AudioGroup onFuseAudio;

		private Action callback;

		public void Setup(CollectionCard targetCard)
		{
			cardAnimatorController.Setup(targetCard);
			highlightAnimatorController.Setup(targetCard);
		}

		/// <summary>
		/// Re-fires only the card reveal trigger; the highlight is left as it is.
		/// </summary>
		public void Restart()
		{
			cardAnimatorController.ShowCard();
		}
		
		public void PlayFuseAnimation(Action onCardReadyTobeReplaced, Action onFuseAnimationFinished)
		{
			if (onFuseAudio != null)
			{
				onFuseAudio.PlayRandom();
			}
			
			callback = onFuseAnimationFinished;
			
			cardAnimatorController.PlayFuse(OnCardFuseComplete);
			highlightAnimatorController.PlayFuse(onCardReadyTobeReplaced);
		}

		private void OnCardFuseComplete()
		{
			callback.Dispatch();
			// Cleared after dispatch, so the finish callback passed to PlayFuseAnimation runs once
			// per call.
			callback = null;
		}
	}
}
