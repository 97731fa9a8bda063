/*
 * Serves as the base for reward display panels. Subclasses override Setup and the show and hide
 * coroutines, whose defaults wait one frame, and call WaitForUserInput to pause until the continue
 * input is pressed.
 */
using System.Collections;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Rewards;
using UnityEngine;
using Pelsara.Mirage.UI.Widgets.Buttons;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class BaseRewardGUI: MonoBehaviour, IOnWindowInitialized
	{
		[SerializeField]
		protected ContinueInput continueButton = null;

		[SerializeField]
		protected TextButtonSubPrefab skipButton = null;

		private bool waitingForUserInput;


		public virtual void Setup(Reward currentReward) {}


		public virtual IEnumerator ShowEnumerator()
		{
			yield return null;
		}


		public virtual IEnumerator HideEnumerator()
		{
			yield return null;
		}


		/// <summary>
		/// The handler is attached before the minimum wait, so a press during that wait ends the
		/// loop as soon as the wait is over; the do-while polls for at least one frame.
		/// </summary>
		protected IEnumerator WaitForUserInput(float minimumSeconds = 0)
		{
			waitingForUserInput = true;
			continueButton.onPointerDown += OnContinueClick;
			yield return new WaitForSeconds(minimumSeconds);

			do
			{
				yield return null;
			} while (waitingForUserInput);

			continueButton.onPointerDown -= OnContinueClick;
		}


		private void OnContinueClick()
		{
			waitingForUserInput = false;
		}


		public virtual void OnWindowInitialized(Window window)
		{
		}
	}
}
