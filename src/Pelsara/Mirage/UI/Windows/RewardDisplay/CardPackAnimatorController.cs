/*
 * Wraps a card-pack Animator with two bool parameters, hidden and open. Its coroutines set these
 * bools, wait for a named state to finish, and then record the result in isShown or isOpened. The
 * Animator is fetched in OnWindowInitialized, so the other members need that call first. The
 * expected cycle is ShowEnumerator, OpenEnumerator, then CloseAndHideEnumerator, which ends by
 * calling Restart to put both bools and both flags back to hidden and closed.
 */
using System.Collections;
using Pelsara.Framework.Animations;
using Pelsara.Framework.UserInterface;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	[RequireComponent(typeof(Animator))]
	public class CardPackAnimatorController : MonoBehaviour, IOnWindowInitialized
	{
		[SerializeField, AnimatorParameter(new[] { AnimatorControllerParameterType.Bool })] private string openParameter;
		[SerializeField, AnimatorParameter(new[] { AnimatorControllerParameterType.Bool })] private string hiddenParameter;
		[SerializeField, AnimatorState] private string displayedAndWaitToBeOpenState;
		[SerializeField, AnimatorState] private string openState;
		[SerializeField, AnimatorState] private string exitState;
		[SerializeField, AnimatorState] private string initState;
		private Animator animator;

		/// <summary>
		/// These flags are set only after the matching state finishes, so during the show or open
		/// animation the getters still report false.
		/// </summary>
		private bool isOpened;
		private bool isShown;

		public Animator Animator => this.animator;

		public bool IsOpened
		{
			get { return isOpened; }
		}

		public bool IsShown
		{
			get { return isShown; }
		}

		/// <summary>
		/// True only before ShowEnumerator finishes, or after Restart has cleared both flags.
		/// </summary>
		public bool IsClosedAndHidden
		{
			get { return !IsOpened && !isShown; }
		}

		public void OnWindowInitialized(Window window)
		{
			this.animator = GetComponent<Animator>();
		}

		/// <summary>
		/// Sets both bools directly without waiting for any state, so the flags can read closed
		/// while the animator is still moving.
		/// </summary>
		public void Restart()
		{
			this.animator.SetBool(hiddenParameter, true);
			this.animator.SetBool(openParameter, false);
			isOpened = false;
			isShown = false;
		}

		public IEnumerator ShowEnumerator()
		{
			this.animator.SetBool(hiddenParameter, false);

			yield return this.animator.WaitForStateFinish(displayedAndWaitToBeOpenState);
			isShown = true;
		}

		public IEnumerator OpenEnumerator()
		{
			this.animator.SetBool(openParameter, true);

			yield return this.animator.WaitForStateFinish(openState);
			isOpened = true;
		}

		public IEnumerator CloseAndHideEnumerator()
		{
			this.animator.SetBool(openParameter, false);
			this.animator.SetBool(hiddenParameter, true);

			yield return this.animator.WaitForStateFinish(exitState);
			Restart();
		}
	}
}
