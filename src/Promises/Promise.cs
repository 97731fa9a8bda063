/*
 * Value-less promise that moves once from Pending to Resolved or Rejected. While pending it queues
 * paired resolve and reject handlers, runs them synchronously on settlement, and runs a handler at
 * once when it is added to a settled promise. Each Then or Catch creates a new Promise fed by this
 * one's outcome, so chains are links between promises, and an exception thrown by a callback
 * rejects the new promise. All and Routine build promises from other promises or from a routine,
 * and the IEnumerator members serve coroutine waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Promises
{
	public class Promise : IPromise, IEnumerator
	{
		public enum State
		{
			Pending,
			Resolved,
			Rejected
		}

		/// <summary>
		/// Kept so AddHandlers can pass the same exception to handlers added after rejection.
		/// </summary>
		private Exception rejectionException;
		private List<Action> resolveHandlers = new List<Action>();
		private List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();

		/// <summary>
		/// Starts as Pending, the enum's first value and therefore its default, without explicit
		/// initialization.
		/// </summary>
		public State CurState { get; private set; }

		object IEnumerator.Current
		{
			get { return null; }
		}

		/// <summary>
		/// Waiting in a coroutine (<c>yield return promise</c>) lasts while the promise is pending.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			return CurState == State.Pending;
		}

		void IEnumerator.Reset()
		{
		}

		public static IPromise Resolved()
		{
			Promise promise = new Promise();
			promise.Resolve();
			return promise;
		}

		public static IPromise Rejected(Exception exception)
		{
			Promise promise = new Promise();
			promise.Reject(exception);
			return promise;
		}

		/// <summary>
		/// A promise resolved when all the promises are resolved, or rejected with the first rejection.
		/// </summary>
		public static IPromise All(IEnumerable<IPromise> promises)
		{
			List<IPromise> pending = new List<IPromise>(promises);
			Promise result = new Promise();
			int remaining = pending.Count;
			if (remaining == 0)
			{
				result.Resolve();
				return result;
			}

			// The state checks let the first rejection win and stop later outcomes from calling
			// Resolve or Reject on a settled result, which would throw. For example, with three
			// inputs the third resolution takes remaining from 1 to 0 and resolves result, but if
			// one input had already rejected, result stays rejected.
			for (int i = 0; i < pending.Count; i++)
			{
				pending[i].Then(() =>
				{
					remaining--;
					if (remaining == 0 && result.CurState == State.Pending)
					{
						result.Resolve();
					}
				}).Catch(exception =>
				{
					if (result.CurState == State.Pending)
					{
						result.Reject(exception);
					}
				});
			}
			return result;
		}

		/// <summary>
		/// Runs the enumerator as a routine; the promise is resolved when the routine ends.
		/// </summary>
		public static IPromise Routine(IEnumerator routine)
		{
			Promise promise = new Promise();
			// This promise only ever resolves, when the routine's end event fires; it is never
			// rejected.
			Pelsara.Framework.Routines.Routine.Start(routine).OnEndedEvent += promise.Resolve;
			return promise;
		}

		/// <summary>
		/// Throws when already settled, so a promise settles once. The state changes and the
		/// handler lists are swapped out before any handler runs, so a handler that chains onto
		/// this promise sees Resolved and runs at once instead of touching the list being iterated.
		/// </summary>
		public void Resolve()
		{
			if (CurState != State.Pending)
			{
				throw new InvalidOperationException("Cannot resolve a promise that is already " + CurState);
			}
			CurState = State.Resolved;
			List<Action> handlers = resolveHandlers;
			ClearHandlers();
			for (int i = 0; i < handlers.Count; i++)
			{
				handlers[i]();
			}
		}

		public void Reject(Exception exception)
		{
			if (CurState != State.Pending)
			{
				throw new InvalidOperationException("Cannot reject a promise that is already " + CurState);
			}
			CurState = State.Rejected;
			rejectionException = exception;
			List<Action<Exception>> handlers = rejectHandlers;
			ClearHandlers();
			for (int i = 0; i < handlers.Count; i++)
			{
				handlers[i](exception);
			}
		}

		/// <summary>
		/// A rejection of this promise skips onResolved and goes straight to result.Reject;
		/// otherwise result resolves after onResolved returns, or rejects with what it throws.
		/// </summary>
		public IPromise Then(Action onResolved)
		{
			Promise result = new Promise();
			AddHandlers(() =>
			{
				try
				{
					onResolved();
				}
				catch (Exception exception)
				{
					result.Reject(exception);
					return;
				}
				result.Resolve();
			}, result.Reject);
			return result;
		}

		public IPromise Then(Func<IPromise> onResolved)
		{
			Promise result = new Promise();
			AddHandlers(() =>
			{
				IPromise next;
				try
				{
					next = onResolved();
				}
				catch (Exception exception)
				{
					result.Reject(exception);
					return;
				}
				// result adopts the outcome of the promise that onResolved returned; the cast
				// picks the value-less Then(Action) overload.
				next.Then((Action)result.Resolve).Catch(result.Reject);
			}, result.Reject);
			return result;
		}

		public IPromise<T> Then<T>(Func<IPromise<T>> onResolved)
		{
			Promise<T> result = new Promise<T>();
			AddHandlers(() =>
			{
				IPromise<T> next;
				try
				{
					next = onResolved();
				}
				catch (Exception exception)
				{
					result.Reject(exception);
					return;
				}
				next.Then((Action<T>)result.Resolve).Catch(result.Reject);
			}, result.Reject);
			return result;
		}

		public IPromise<T> Then<T>(Func<T> onResolved)
		{
			Promise<T> result = new Promise<T>();
			AddHandlers(() =>
			{
				T value;
				try
				{
					value = onResolved();
				}
				catch (Exception exception)
				{
					result.Reject(exception);
					return;
				}
				result.Resolve(value);
			}, result.Reject);
			return result;
		}

		/// <summary>
		/// A resolution passes straight through to result, so handlers chained after Catch still
		/// run on success.
		/// </summary>
		public IPromise Catch(Action<Exception> onRejected)
		{
			Promise result = new Promise();
			AddHandlers(result.Resolve, exception =>
			{
				try
				{
					onRejected(exception);
				}
				catch (Exception handlerException)
				{
					result.Reject(handlerException);
					return;
				}
				result.Reject(exception);
			});
			return result;
		}

		public void Done(Action onResolved)
		{
			// An exception thrown by onResolved rejects the Then promise, so it is logged too, not
			// only earlier rejections.
			Then(onResolved).Catch(UnityEngine.Debug.LogException);
		}

		/// <summary>
		/// A settled promise runs the matching handler immediately on the caller's thread; a
		/// pending one stores both handlers, and only one of the two lists is ever run.
		/// </summary>
		private void AddHandlers(Action onResolved, Action<Exception> onRejected)
		{
			switch (CurState)
			{
				case State.Resolved:
					onResolved();
					break;
				case State.Rejected:
					onRejected(rejectionException);
					break;
				default:
					resolveHandlers.Add(onResolved);
					rejectHandlers.Add(onRejected);
					break;
			}
		}

		private void ClearHandlers()
		{
			// New lists rather than Clear(), because Resolve and Reject still loop over the old
			// list they took; dropping the other list also releases handlers that will never run.
			resolveHandlers = new List<Action>();
			rejectHandlers = new List<Action<Exception>>();
		}
	}
}
