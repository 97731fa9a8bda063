using System;
using System.Collections;
using Pelsara.Framework.Time;
using UnityEngine;

namespace Pelsara.Framework.Routines
{
	/// <summary>
	/// A coroutine that can be started from anywhere, stopped, and waited for
	/// (<c>yield return routine</c> waits until it has ended).
	/// Runs on a hidden runner; when started with an owner it stops once the owner is destroyed or inactive.
	/// </summary>
	public class Routine : IEnumerator
	{
		private static RoutineRunner runner;

		private readonly IEnumerator enumerator;
		private readonly MonoBehaviour owner;
		private readonly bool hasOwner;
		private Coroutine coroutine;
		private bool finished;
		private Action onFinished;
		private Action onEnded;

		private Routine(IEnumerator enumerator, MonoBehaviour owner)
		{
			this.enumerator = enumerator;
			this.owner = owner;
			hasOwner = owner != null;
		}

		public bool Running { get; private set; }

		public bool Ended { get; private set; }

		/// <summary>
		/// Raised when the routine has run to its end (not when it is stopped).
		/// A handler added after that is called at once.
		/// </summary>
		public event Action OnFinishedEvent
		{
			add
			{
				if (finished)
				{
					value();
					return;
				}
				onFinished += value;
			}
			remove { onFinished -= value; }
		}

		/// <summary>
		/// Raised when the routine has finished or was stopped.
		/// A handler added after that is called at once.
		/// </summary>
		public event Action OnEndedEvent
		{
			add
			{
				if (Ended)
				{
					value();
					return;
				}
				onEnded += value;
			}
			remove { onEnded -= value; }
		}

		object IEnumerator.Current
		{
			get { return null; }
		}

		bool IEnumerator.MoveNext()
		{
			return !Ended;
		}

		void IEnumerator.Reset()
		{
		}

		public static Routine Start(IEnumerator enumerator)
		{
			return Start(enumerator, null);
		}

		public static Routine Start(IEnumerator enumerator, MonoBehaviour owner)
		{
			Routine routine = new Routine(enumerator, owner);
			routine.Running = true;
			Coroutine coroutine = Runner.StartCoroutine(routine.Run());
			if (!routine.Ended)
			{
				routine.coroutine = coroutine;
			}
			return routine;
		}

		public static Routine WaitForSeconds(float seconds, Action callback = null)
		{
			return Start(WaitForSecondsRoutine(seconds, callback));
		}

		public static Routine WaitForSeconds(MonoBehaviour owner, float seconds, Action callback)
		{
			return Start(WaitForSecondsRoutine(seconds, callback), owner);
		}

		public static Routine WaitForNumberOfFrames(int frames, Action callback)
		{
			return Start(WaitForNumberOfFramesRoutine(frames, callback));
		}

		/// <summary>
		/// Calls the callback every frame until the routine is stopped.
		/// </summary>
		public static Routine Update(Action callback)
		{
			return Start(UpdateRoutine(callback));
		}

		public static Routine Update(MonoBehaviour owner, Action callback)
		{
			return Start(UpdateRoutine(callback), owner);
		}

		/// <summary>
		/// Calls the callback every frame for the given seconds, the last time with the timer finished.
		/// </summary>
		public static Routine UpdateSeconds(float seconds, Action<Timer> callback)
		{
			return Start(UpdateSecondsRoutine(seconds, callback));
		}

		public void Stop()
		{
			if (Ended)
			{
				return;
			}
			if (coroutine != null && runner != null)
			{
				runner.StopCoroutine(coroutine);
			}
			End();
		}

		private static RoutineRunner Runner
		{
			get
			{
				if (runner == null)
				{
					GameObject runnerObject = new GameObject("Routines");
					UnityEngine.Object.DontDestroyOnLoad(runnerObject);
					runner = runnerObject.AddComponent<RoutineRunner>();
				}
				return runner;
			}
		}

		private IEnumerator Run()
		{
			while (!Ended)
			{
				if (hasOwner && (owner == null || !owner.gameObject.activeInHierarchy))
				{
					End();
					yield break;
				}
				if (!enumerator.MoveNext())
				{
					break;
				}
				if (Ended)
				{
					yield break;
				}
				yield return enumerator.Current;
			}

			if (!Ended)
			{
				finished = true;
				End();
				if (onFinished != null)
				{
					onFinished();
				}
			}
		}

		private void End()
		{
			Running = false;
			Ended = true;
			coroutine = null;
			if (onEnded != null)
			{
				onEnded();
			}
		}

		private static IEnumerator WaitForSecondsRoutine(float seconds, Action callback)
		{
			yield return new UnityEngine.WaitForSeconds(seconds);
			if (callback != null)
			{
				callback();
			}
		}

		private static IEnumerator WaitForNumberOfFramesRoutine(int frames, Action callback)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		private static IEnumerator UpdateRoutine(Action callback)
		{
			while (true)
			{
				callback();
				yield return null;
			}
		}

		private static IEnumerator UpdateSecondsRoutine(float seconds, Action<Timer> callback)
		{
			Timer timer = Timer.StartTimer(seconds);
			while (!timer.IsFinished)
			{
				callback(timer);
				yield return null;
			}
			callback(timer);
		}
	}
}
