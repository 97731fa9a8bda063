// Stand-in for DOTween (the ease equations): maps a time fraction 0..1 to an eased fraction with the standard formulas.
using System;

namespace DG.Tweening
{
	internal static class EaseCurves
	{
		/// <summary>
		/// OutBack and InOutBack always use this overshoot in this stub. DOTween has the same
		/// default, but there SetEase(ease, overshoot) can change it per tween, and this stub
		/// offers no way to do that.
		/// </summary>
		private const float BackOvershoot = 1.70158f;

		public static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine:
					return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad:
					return t * t;
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					return 1f - (float)Math.Pow(1f - t, 3);
				case Ease.InOutCubic:
					return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
				case Ease.OutQuint:
					return 1f - (float)Math.Pow(1f - t, 5);
				case Ease.InExpo:
					return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
				case Ease.OutExpo:
					return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InCirc:
					return 1f - (float)Math.Sqrt(1f - t * t);
				case Ease.OutCirc:
					return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
				case Ease.InOutCirc:
					return t < 0.5f
						? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f
						: ((float)Math.Sqrt(1f - (float)Math.Pow(-2f * t + 2f, 2)) + 1f) / 2f;
				case Ease.OutBack:
					return 1f + (BackOvershoot + 1f) * (float)Math.Pow(t - 1f, 3) + BackOvershoot * (float)Math.Pow(t - 1f, 2);
				case Ease.InOutBack:
					const float s = BackOvershoot * 1.525f;
					return t < 0.5f
						? (float)(Math.Pow(2 * t, 2) * ((s + 1) * 2 * t - s)) / 2f
						: (float)(Math.Pow(2 * t - 2, 2) * ((s + 1) * (t * 2 - 2) + s) + 2) / 2f;
				case Ease.OutBounce:
					return OutBounce(t);
				case Ease.OutQuad:
				default:
					return 1f - (1f - t) * (1f - t);
			}
		}

		private static float OutBounce(float t)
		{
			const float n = 7.5625f;
			const float d = 2.75f;
			if (t < 1f / d)
			{
				return n * t * t;
			}
			if (t < 2f / d)
			{
				t -= 1.5f / d;
				return n * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return n * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
