// Stand-in for DOTween (DG.Tweening.Tween): the timeline shared by tweeners and sequences, advanced each frame by DOTween's updater.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object target;
		internal float delay;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal bool autoKill = true;
		internal bool isIndependentUpdate;
		internal bool isActive = true;
		internal bool isPlaying = true;
		internal bool isComplete;
		internal bool isSequenced;
		internal bool started;
		internal float elapsedDelay;
		internal float position;
		internal TweenCallback onComplete;
		internal TweenCallback onUpdate;

		internal abstract float LoopDuration { get; }

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : LoopDuration * loops; }
		}

		internal abstract void Startup();

		internal abstract void Apply(float loopTime, int loopIndex);

		internal abstract void Rewind();

		internal void Advance(float deltaTime)
		{
			if (!isActive || !isPlaying || isComplete)
			{
				return;
			}
			if (elapsedDelay < delay)
			{
				elapsedDelay += deltaTime;
				if (elapsedDelay < delay)
				{
					return;
				}
				deltaTime = elapsedDelay - delay;
				elapsedDelay = delay;
			}
			Goto(position + deltaTime);
		}

		internal void Goto(float to)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			position = Math.Min(to, FullDuration);
			float loopDuration = LoopDuration;
			int loopIndex = 0;
			float loopTime = position;
			if (loopDuration > 0f && loops != 1)
			{
				loopIndex = (int)(position / loopDuration);
				loopTime = position - loopIndex * loopDuration;
				if (loops > 0 && loopIndex >= loops)
				{
					loopIndex = loops - 1;
					loopTime = loopDuration;
				}
			}
			Apply(loopTime, loopIndex);
			if (onUpdate != null)
			{
				onUpdate();
			}
			if (position >= FullDuration)
			{
				isComplete = true;
				if (onComplete != null)
				{
					onComplete();
				}
				if (autoKill && !isSequenced)
				{
					KillTimeline();
				}
			}
		}

		internal void CompleteTimeline()
		{
			if (!isActive || isComplete || loops < 0)
			{
				return;
			}
			elapsedDelay = delay;
			Goto(FullDuration);
		}

		internal void KillTimeline()
		{
			isActive = false;
			isPlaying = false;
		}

		internal void RestartTimeline(bool includeDelay)
		{
			if (started)
			{
				Rewind();
			}
			position = 0f;
			elapsedDelay = includeDelay ? 0f : delay;
			isComplete = false;
			isPlaying = true;
		}

		internal bool TargetIsGone()
		{
			UnityEngine.Object engineObject = target as UnityEngine.Object;
			return !ReferenceEquals(engineObject, null) && engineObject == null;
		}

		internal void ReportFailure(Exception exception)
		{
			Debug.LogWarning("DOTween: a tween failed and was killed: " + exception);
			KillTimeline();
		}
	}
}
