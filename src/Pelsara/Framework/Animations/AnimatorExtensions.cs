using System;
using System.Collections;
using Pelsara.Framework.Routines;
using UnityEngine;

namespace Pelsara.Framework.Animations
{
	public static class AnimatorExtensions
	{
		/// <summary>
		/// Waits until the animator has entered the state and played it to its end.
		/// </summary>
		public static Routine WaitForStateFinish(this Animator animator, string state, Action onFinished = null)
		{
			return Routine.Start(WaitForStateFinishRoutine(animator, state, onFinished));
		}

		/// <summary>
		/// Calls back once the animator is initialized: at once if it already is.
		/// </summary>
		public static void OnInitialisation(this Animator animator, Action onInitialised)
		{
			if (animator.isInitialized)
			{
				onInitialised();
				return;
			}
			Routine.Start(WaitForInitialisationRoutine(animator, onInitialised));
		}

		private static IEnumerator WaitForStateFinishRoutine(Animator animator, string state, Action onFinished)
		{
			while (animator != null && !animator.GetCurrentAnimatorStateInfo(0).IsName(state))
			{
				yield return null;
			}
			while (animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName(state) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}
			if (animator != null && onFinished != null)
			{
				onFinished();
			}
		}

		private static IEnumerator WaitForInitialisationRoutine(Animator animator, Action onInitialised)
		{
			while (animator != null && !animator.isInitialized)
			{
				yield return null;
			}
			if (animator != null)
			{
				onInitialised();
			}
		}
	}
}
