/*
 * Shows a resource reward as a stack of gem objects followed by its count. The stack's starting
 * local position is saved on window setup and restored on each show, because HideEnumerator slides
 * the stack to the right. The number of stack objects is compressed for large amounts, while the
 * label and the wait time use the full amount.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Rewards;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class GemRewardGUI : CountableRewardGUI
	{
		[SerializeField] private RewardStackGUI gemStack;

		private Vector3 stackPosition;

		private ResourceReward resourceReward;

		public override void OnWindowInitialized(Window window)
		{
			base.OnWindowInitialized(window);

			this.stackPosition = this.gemStack.transform.localPosition;
		}

		public override void Setup(Reward currentReward)
		{
			this.resourceReward = (ResourceReward) currentReward;

			this.gemStack.DisableAllStackObjects();
		}

		public override IEnumerator ShowEnumerator()
		{
			this.gemStack.transform.localPosition = stackPosition;

			// Amounts up to 5 map one gem per unit; above that, the extra gems grow as (amount -
			// 5)^0.44. For example, 105 gives 100^0.44 ≈ 7.59, truncated to 7, so 12 objects are
			// shown.
			int amount = this.resourceReward.Amount <= 5 ? this.resourceReward.Amount : (int) Mathf.Pow(this.resourceReward.Amount - 5, 0.44f) + 5;
			this.gemStack.AddStackObjects(amount);

			float duration = gemStack.CalculateAnimationDuration(this.resourceReward.Amount);

			yield return new WaitForSeconds(duration);

			ShowAmount(this.resourceReward.Amount);

			yield return WaitForUserInput();
		}

		public override IEnumerator HideEnumerator()
		{
			HideAmount();

			float duration = 0.5f;
			this.gemStack.MoveObjects(0.15f, duration);

			// Slides the stack to local x 320 while its objects move, over the same 0.5 s the
			// coroutine waits.
			this.gemStack.transform.DOLocalMoveX(320f, duration).SetEase(Ease.InQuad);

			yield return new WaitForSeconds(duration);
		}
	}
}
