/*
 * Fires one of two Animator triggers named in the inspector, to play or to hide the end-screen
 * animation.
 */
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Animations;
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows
{
	public class EndScreenAnimatorController : MonoBehaviour
	{
		[SerializeField]
		private Animator animator;

		[SerializeField]
		[AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string playParameter;

		[SerializeField]
		[AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string hideParameter;


        #region Public Methods
		public void Show()
		{
			animator.SetTrigger(playParameter);
		}

		public void Hide()
		{
			animator.SetTrigger(hideParameter);
        }
        #endregion
	}

	/// <summary>
	/// Empty subclass that closes the generic SubPrefab type over this controller.
	/// </summary>
	public class EndScreenAnimatorControllerSubPrefab : SubPrefab<EndScreenAnimatorController>
	{
	}
}
