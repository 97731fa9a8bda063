/*
 * Base class for rewards shown as a number. The text fades and scales in on first show, counts up
 * to each new amount, and fades out when hidden. The private value field holds the amount
 * currently displayed, and zero means hidden; ShowAmount uses this to choose between the fade-in
 * and the count-up. HideText resets the value to zero, so the next ShowAmount fades in again.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public abstract class CountableRewardGUI : BaseRewardGUI
	{
		[SerializeField] private TextMeshProUGUI amountText;
		[SerializeField] private TextMeshProUGUI[] additionalTexts;
		[SerializeField] private float showDuration = 0.5f;
		[SerializeField] private float waitDuration = 0.25f;
		[SerializeField] private float popDuration = 0.25f;

		private int value;

		protected void ShowAmount(int targetAmount)
		{
			// The same amount does nothing, including a target of zero while the text is hidden.
			if (value == targetAmount)
			{
				return;
			}

			if (value == 0)
			{
				Routine.Start(ShowText(targetAmount));
			} else
			{
				Routine.Start(UpdateText(targetAmount));
			}
		}

		protected void HideAmount()
		{
			HideText();
		}

		public override void OnWindowInitialized(Window window)
		{
			base.OnWindowInitialized(window);
			// Subclasses without an amount text skip the initial hide.
			if (amountText == null)
			{
				return;
			}

			HideText();
		}
		
		private IEnumerator ShowText(int targetAmount)
		{
			this.value = targetAmount;
			this.amountText.text = this.value.ToString();
			amountText.DOAlpha(1f, this.showDuration);
			// Scales up to 1.2 while fading in, then after showDuration settles back to 1 over
			// popDuration.
			amountText.transform.DOScale(1.2f, this.showDuration).SetEase(Ease.OutSine);
			foreach (var text in additionalTexts)
			{
				text.DOAlpha(1f, this.showDuration);
			}

			yield return new WaitForSeconds(showDuration);
			amountText.transform.DOScale(1f, popDuration).SetEase(Ease.InCubic);
		}

		private IEnumerator UpdateText(int targetAmount)
		{
			amountText.transform.DOScale(1.2f, this.popDuration).SetEase(Ease.OutCubic);
			float time = 0f;
			// Counts over popDuration plus waitDuration. With the defaults, counting from 100 to
			// 150 takes 0.5 s, and at 0.25 s the text reads Lerp(100, 150, 0.5) = 125. The final
			// value is written after the loop because the last frame's fraction stays below 1.
			float duration = this.popDuration + this.waitDuration;
			while (time < duration)
			{
				int v = Mathf.RoundToInt(Mathf.Lerp(value, targetAmount, (time / duration)));
				this.amountText.text = v.ToString();

				yield return null;

				time += Time.deltaTime;
			}

			this.value = targetAmount;
			this.amountText.text = this.value.ToString();
			amountText.transform.DOScale(1f, popDuration).SetEase(Ease.InCubic);
		}

		private void HideText()
		{
			amountText.DOAlpha(0f, this.showDuration);
			amountText.transform.DOScale(0.5f, this.showDuration).SetEase(Ease.InSine);
			foreach (var text in additionalTexts)
			{
				text.DOAlpha(0f, this.showDuration);
			}

			this.value = 0;
		}
	}
}
