// Stand-in for DOTween (DG.Tweening.TweenExtensions): controls and queries of a running tween.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		private sealed class WaitForTween : CustomYieldInstruction
		{
			private readonly Tween tween;

			public WaitForTween(Tween tween)
			{
				this.tween = tween;
			}

			public override bool keepWaiting
			{
				get { return tween.isActive && !tween.isComplete; }
			}
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null)
			{
				return;
			}
			if (complete)
			{
				t.CompleteTimeline();
			}
			t.KillTimeline();
		}

		public static void Complete(this Tween t)
		{
			// A null tween throws here, whereas DOTween only logs and returns.
			t.CompleteTimeline();
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			t.isPlaying = false;
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t.isActive)
			{
				t.isPlaying = true;
			}
			return t;
		}

		public static void Restart(this Tween t, bool includeDelay = true)
		{
			if (t.isActive)
			{
				t.RestartTimeline(includeDelay);
			}
		}

		public static bool IsActive(this Tween t)
		{
			return t.isActive;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t.isActive && t.isPlaying && !t.isComplete;
		}

		public static bool IsComplete(this Tween t)
		{
			return t.isComplete;
		}

		public static float Duration(this Tween t, bool includeLoops = true)
		{
			return includeLoops ? t.FullDuration : t.LoopDuration;
		}

		public static float Elapsed(this Tween t, bool includeLoops = true)
		{
			return includeLoops || t.LoopDuration <= 0f ? t.position : t.position % t.LoopDuration;
		}

		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new WaitForTween(t);
		}
	}
}
