// Stand-in for DOTween (DG.Tweening.DOTween): creates tweens and sequences and advances every running one on each frame of the engine stand-in's loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(getter, setter, endValue, duration, LerpFloat));
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(new ValueTweener<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t)));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new ValueTweener<Color>(getter, setter, endValue, duration, LerpColor));
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return To(() => startValue, setter, endValue, duration);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		/// <summary>
		/// The destroy argument is ignored here; in DOTween, true also destroys DOTween's own
		/// object and resets its settings.
		/// </summary>
		public static void Clear(bool destroy = false)
		{
			foreach (Tween tween in tweens)
			{
				tween.KillTimeline();
			}
			tweens.Clear();
		}

		internal static T Add<T>(T tween) where T : Tween
		{
			EngineLoop.OnBeforeFrameEvent -= Update;
			EngineLoop.OnBeforeFrameEvent += Update;
			tweens.Add(tween);
			return tween;
		}

		internal static void Adopt(Tween tween)
		{
			tweens.Remove(tween);
		}

		internal static void KillTarget(object target, bool complete)
		{
			foreach (Tween tween in tweens.ToArray())
			{
				if (tween.isActive && ReferenceEquals(tween.target, target))
				{
					if (complete)
					{
						tween.CompleteTimeline();
					}
					tween.KillTimeline();
				}
			}
		}

		private static void Update()
		{
			Tween[] running = tweens.ToArray();
			foreach (Tween tween in running)
			{
				if (!tween.isActive)
				{
					continue;
				}
				if (tween.TargetIsGone())
				{
					tween.KillTimeline();
					continue;
				}
				try
				{
					tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
				}
				catch (Exception exception)
				{
					tween.ReportFailure(exception);
				}
			}
			tweens.RemoveAll(tween => !tween.isActive);
		}

		internal static float LerpFloat(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		internal static Color LerpColor(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * t;
		}
	}
}
