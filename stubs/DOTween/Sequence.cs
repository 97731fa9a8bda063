// Stand-in for DOTween (DG.Tweening.Sequence): tweens and callbacks placed on one timeline.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			public float start;
			public Tween tween;
			public TweenCallback callback;
			public bool fired;
		}

		private readonly List<Item> items = new List<Item>();
		private float duration;
		private float lastInsertTime;
		private int currentLoop;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		internal override float LoopDuration
		{
			get { return duration; }
		}

		public Sequence Append(Tween tween)
		{
			return Insert(duration, tween);
		}

		public Sequence Join(Tween tween)
		{
			float at = lastInsertTime;
			Insert(at, tween);
			return this;
		}

		public Sequence Insert(float atPosition, Tween tween)
		{
			// DOTween turns infinite loops of a nested tween into a single loop. This stub keeps
			// them, which makes the sequence endless.
			DOTween.Adopt(tween);
			tween.isSequenced = true;
			lastInsertTime = atPosition;
			items.Add(new Item { start = atPosition, tween = tween });
			duration = Math.Max(duration, atPosition + tween.delay + tween.FullDuration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			return InsertCallback(duration, callback);
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			items.Add(new Item { start = atPosition, callback = callback });
			duration = Math.Max(duration, atPosition);
			return this;
		}

		internal override void Startup()
		{
		}

		internal override void Apply(float loopTime, int loopIndex)
		{
			if (loopIndex != currentLoop)
			{
				currentLoop = loopIndex;
				Rewind();
			}
			float time = duration > 0f ? EaseCurves.Evaluate(ease, loopTime / duration) * duration : loopTime;
			bool atEnd = loopTime >= duration;
			for (int i = 0; i < items.Count; i++)
			{
				Item item = items[i];
				if (item.callback != null)
				{
					if (!item.fired && (time >= item.start || atEnd))
					{
						item.fired = true;
						item.callback();
					}
					continue;
				}
				Tween tween = item.tween;
				float local = atEnd ? tween.FullDuration : time - item.start - tween.delay;
				if (local < 0f || tween.isComplete || !tween.isActive || tween.TargetIsGone())
				{
					continue;
				}
				tween.Goto(local);
			}
		}

		internal override void Rewind()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Item item = items[i];
				item.fired = false;
				if (item.tween != null && item.tween.isActive && !item.tween.TargetIsGone())
				{
					item.tween.RestartTimeline(true);
				}
			}
		}
	}
}
