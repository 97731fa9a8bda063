/*
 * Measures elapsed game time (UnityEngine.Time.time) from creation against a fixed duration. The
 * optional callback runs on a separate routine that waits the same number of seconds; it does not
 * read the timer's own values.
 */
using System;
using Pelsara.Framework.Routines;

namespace Pelsara.Framework.Time
{
	/// <summary>
	/// Measures game time from its start up to a duration.
	/// </summary>
	public class Timer
	{
		private readonly float startTime;
		private readonly float duration;

		private Timer(float duration)
		{
			this.duration = duration;
			startTime = UnityEngine.Time.time;
		}

		public float CurrentTime
		{
			get { return UnityEngine.Time.time - startTime; }
		}

		public float NormalizedTime
		{
			// A zero or negative duration counts as done at once; e.g. 3 s into 2 s gives 1.5,
			// clamped to 1.
			get { return duration <= 0f ? 1f : Math.Min(CurrentTime / duration, 1f); }
		}

		public bool IsFinished
		{
			get { return CurrentTime >= duration; }
		}

		public static Timer StartTimer(float duration)
		{
			return new Timer(duration);
		}

		public static Timer StartTimer(float duration, Action onFinished)
		{
			Timer timer = new Timer(duration);
			Routine.WaitForSeconds(duration, onFinished);
			return timer;
		}
	}
}
