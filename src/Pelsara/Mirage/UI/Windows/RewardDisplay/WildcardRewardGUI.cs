/*
 * Plays the reward step for a wildcard resource amount: Setup keeps the ResourceReward and empties
 * the stack, and ShowEnumerator refills it with one object per unit. It waits for the stack's own
 * animation time before showing the number. HideEnumerator slides the stack to the right, so
 * OnWindowInitialized keeps the original position for the next show to restore.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Mirage.Rewards;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
    public class WildcardRewardGUI : CountableRewardGUI
    {
        [SerializeField] RewardStackGUI wildcardStack;

        Vector3 stackPosition;
        ResourceReward resourceReward;

        public override void OnWindowInitialized(Framework.UserInterface.Window window)
        {
            base.OnWindowInitialized(window);
            // Cached once because HideEnumerator moves the stack to local x 100, and every later
            // show must start from here.
            stackPosition = wildcardStack.transform.localPosition;
        }

        public override void Setup(Reward currentReward)
        {
            // The cast throws InvalidCastException for any reward that is not a ResourceReward.
            resourceReward = (ResourceReward)currentReward;
            wildcardStack.DisableAllStackObjects();
        }

        public override IEnumerator ShowEnumerator()
        {
            // Undoes the slide from a previous HideEnumerator.
            wildcardStack.transform.localPosition = stackPosition;
            wildcardStack.AddStackObjects(resourceReward.Amount);

            var duration = wildcardStack.CalculateAnimationDuration(resourceReward.Amount);
            yield return new WaitForSeconds(duration);

            ShowAmount(resourceReward.Amount);
        }

        public override IEnumerator HideEnumerator()
        {
            HideAmount();
            float duration = 0.5f;
            // Tween time and wait time share one value, so the coroutine ends when the slide does.
            wildcardStack.transform.DOLocalMoveX(100, duration).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(duration);
        }
    }
}
