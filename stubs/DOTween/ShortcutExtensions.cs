// Stand-in for DOTween (DG.Tweening.ShortcutExtensions): the DO... tweens of engine objects (transforms, UI graphics, canvas groups, materials), each targeting its object.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored here; in DOTween, true rounds the tweened position to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vector3Tween(target, () => target.position, x => target.position = x, endValue, duration);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);
		}

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.position.z, z => target.position = new Vector3(target.position.x, target.position.y, z), endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return Vector3Tween(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector3Tween(target, () => target.localScale, x => target.localScale = x, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return RotationTween(target, () => target.rotation, x => target.rotation = x, Quaternion.Euler(endValue), duration);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			return RotationTween(target, () => target.localRotation, x => target.localRotation = x, Quaternion.Euler(endValue), duration);
		}

		public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
		{
			ValueTweener<Quaternion> tween = RotationTween(target, () => target.rotation, x => target.rotation = x, Quaternion.identity, duration);
			tween.EndFromStart(start =>
			{
				Vector3 direction = towards - target.position;
				return direction == Vector3.zero ? start : Quaternion.LookRotation(direction);
			});
			return tween;
		}

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			ValueTweener<Vector3> tween = new ValueTweener<Vector3>(() => target.localScale, x => target.localScale = x, punch, duration, (start, strength, t) =>
			{
				float wave = (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato));
				if (wave < 0f)
				{
					wave *= Mathf.Clamp01(elasticity);
				}
				return start + strength * (wave * (1f - t));
			});
			tween.target = target;
			tween.ease = Ease.Linear;
			return DOTween.Add(tween);
		}

		/// <summary>
		/// randomness is ignored here, while in DOTween it sets how far each shake's direction may
		/// vary. The offsets come from a generator seeded with the target's hash code, so a given
		/// target repeats the same pattern, whereas DOTween draws new random directions on each
		/// call.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			System.Random random = new System.Random(target.GetHashCode());
			int shakes = Math.Max(1, (int)(vibrato * duration));
			Vector3[] offsets = new Vector3[shakes];
			for (int i = 0; i < shakes; i++)
			{
				offsets[i] = new Vector3(
					strength.x * (float)(random.NextDouble() * 2 - 1),
					strength.y * (float)(random.NextDouble() * 2 - 1),
					strength.z * (float)(random.NextDouble() * 2 - 1));
			}
			ValueTweener<Vector3> tween = new ValueTweener<Vector3>(() => target.localPosition, x => target.localPosition = x, Vector3.zero, duration, (start, unused, t) =>
			{
				if (t >= 1f)
				{
					return start;
				}
				Vector3 offset = offsets[Math.Min(shakes - 1, (int)(t * shakes))] * (fadeOut ? 1f - t : 1f);
				if (snapping)
				{
					offset = new Vector3(Mathf.Round(offset.x), Mathf.Round(offset.y), Mathf.Round(offset.z));
				}
				return start + offset;
			});
			tween.target = target;
			tween.ease = Ease.Linear;
			return DOTween.Add(tween);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return FloatTween(target, () => target.alpha, x => target.alpha = x, endValue, duration);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return FloatTween(target, () => target.color.a, x =>
			{
				Color color = target.color;
				color.a = x;
				target.color = color;
			}, endValue, duration);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			ValueTweener<Color> tween = new ValueTweener<Color>(() => target.color, x => target.color = x, endValue, duration, DOTween.LerpColor);
			tween.target = target;
			return DOTween.Add(tween);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return FloatTween(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration);
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return FloatTween(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);
		}

		/// <summary>
		/// Returns nothing here; DOTween's DOKill returns the number of tweens it killed.
		/// </summary>
		public static void DOKill(this Component target, bool complete = false)
		{
			DOTween.KillTarget(target, complete);
		}

		private static Tweener FloatTween(object target, Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
		{
			ValueTweener<float> tween = new ValueTweener<float>(getter, setter, endValue, duration, DOTween.LerpFloat);
			tween.target = target;
			return DOTween.Add(tween);
		}

		private static Tweener Vector3Tween(object target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			ValueTweener<Vector3> tween = new ValueTweener<Vector3>(getter, setter, endValue, duration, DOTween.LerpVector3);
			tween.target = target;
			return DOTween.Add(tween);
		}

		private static ValueTweener<Quaternion> RotationTween(object target, Core.DOGetter<Quaternion> getter, Core.DOSetter<Quaternion> setter, Quaternion endValue, float duration)
		{
			ValueTweener<Quaternion> tween = new ValueTweener<Quaternion>(getter, setter, endValue, duration, Quaternion.SlerpUnclamped);
			tween.target = target;
			return DOTween.Add(tween);
		}
	}
}
