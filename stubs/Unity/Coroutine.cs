// Stand-in for the Unity engine (UnityEngine.Coroutine and the yield instructions): coroutines stepped by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal enum CoroutinePhase
	{
		Update,
		FixedUpdate,
		EndOfFrame
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal string methodName;
		internal bool finished;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private readonly IEnumerator routine;
		private readonly List<Coroutine> waiters = new List<Coroutine>();
		private object waitingOn;
		private int waitFrame;
		private float waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator other)
		{
			return ReferenceEquals(routine, other);
		}

		internal void Begin()
		{
			Step();
		}

		internal void Resume(CoroutinePhase phase)
		{
			if (finished)
			{
				return;
			}
			if (owner.isDestroyed)
			{
				finished = true;
				return;
			}
			if (IsReady(phase))
			{
				Step();
			}
		}

		private void Finish()
		{
			finished = true;
			Coroutine[] waiting = waiters.ToArray();
			waiters.Clear();
			foreach (Coroutine waiter in waiting)
			{
				if (!waiter.finished && ReferenceEquals(waiter.waitingOn, this) && !waiter.owner.isDestroyed)
				{
					waiter.waitingOn = null;
					waiter.Step();
				}
			}
		}

		private bool IsReady(CoroutinePhase phase)
		{
			if (waitingOn is WaitForEndOfFrame)
			{
				return phase == CoroutinePhase.EndOfFrame;
			}
			if (waitingOn is WaitForFixedUpdate)
			{
				return phase == CoroutinePhase.FixedUpdate;
			}
			if (phase != CoroutinePhase.Update || Time.frameCount <= waitFrame)
			{
				return false;
			}
			if (waitingOn is WaitForSeconds)
			{
				return Time.time >= waitUntil;
			}
			Coroutine other = waitingOn as Coroutine;
			if (other != null)
			{
				return other.finished;
			}
			AsyncOperation operation = waitingOn as AsyncOperation;
			if (operation != null)
			{
				return operation.isDone;
			}
			return true;
		}

		private void Step()
		{
			while (!finished)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, owner);
					Finish();
					return;
				}
				if (finished)
				{
					return;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Finish();
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				Coroutine other = current as Coroutine;
				if (other != null && other.finished)
				{
					continue;
				}
				waitingOn = current;
				waitFrame = Time.frameCount;
				if (other != null)
				{
					other.waiters.Add(this);
				}
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
				{
					waitUntil = Time.time + seconds.seconds;
				}
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float waitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0f)
				{
					waitUntil = Time.realtimeSinceStartup + waitTime;
				}
				if (Time.realtimeSinceStartup < waitUntil)
				{
					return true;
				}
				waitUntil = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private bool done;

		public bool isDone
		{
			get { return done; }
		}

		/// <summary>
		/// Jumps from 0 to 1 when the operation is done, while Unity reports the progress in
		/// between.
		/// </summary>
		public float progress
		{
			get { return done ? 1f : 0f; }
		}

		/// <summary>
		/// Only stored here; in Unity allowSceneActivation set to false holds a scene load back,
		/// with progress stopping at 0.9, and priority orders queued operations.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (done)
				{
					value(this);
				}
				else
				{
					completedHandlers += value;
				}
			}
			remove { completedHandlers -= value; }
		}

		private Action<AsyncOperation> completedHandlers;

		internal void Complete()
		{
			done = true;
			Action<AsyncOperation> handlers = completedHandlers;
			completedHandlers = null;
			if (handlers != null)
			{
				handlers(this);
			}
		}
	}
}
