// Stand-in for DOTween (DG.Tweening.Tweener): a tween of one value from its start to its end over a duration.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
		internal abstract void MakeFrom();
	}

	internal sealed class ValueTweener<T> : Tweener
	{
		private readonly DOGetter<T> getter;
		private readonly DOSetter<T> setter;
		private readonly Func<T, T, float, T> interpolate;
		private readonly float duration;
		private T startValue;
		private T endValue;
		private Func<T, T> endFromStart;

		public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = Math.Max(0f, duration);
			this.interpolate = interpolate;
		}

		internal ValueTweener<T> EndFromStart(Func<T, T> endFromStart)
		{
			this.endFromStart = endFromStart;
			return this;
		}

		internal override float LoopDuration
		{
			get { return duration; }
		}

		internal override void Startup()
		{
			startValue = getter();
			if (endFromStart != null)
			{
				endValue = endFromStart(startValue);
			}
		}

		internal override void MakeFrom()
		{
			T fromValue = endValue;
			started = true;
			endValue = getter();
			startValue = fromValue;
			setter(startValue);
		}

		internal override void Apply(float loopTime, int loopIndex)
		{
			float fraction = duration > 0f ? loopTime / duration : 1f;
			setter(interpolate(startValue, endValue, EaseCurves.Evaluate(ease, fraction)));
		}

		internal override void Rewind()
		{
			setter(startValue);
		}
	}
}
