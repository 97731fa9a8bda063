/*
 * Generic promise that moves once from Pending to Resolved with a value, or to Rejected with an
 * exception, reusing Promise.State. Handlers queue in paired lists while pending and run
 * synchronously on settlement, or run immediately with the stored value or exception when added
 * later. Each Then or Catch returns a new promise fed by this one, and an exception thrown by a
 * callback rejects that new promise. The Then overloads whose callbacks return promises adopt the
 * inner promise's outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Promises
{
	public class Promise<T> : IPromise<T>, IEnumerator
	{
		/// <summary>
		/// Its default is Pending, the first value of Promise.State, so a new promise starts
		/// pending.
		/// </summary>
		private Promise.State curState;
		/// <summary>
		/// Stored so that handlers added after resolution still receive the value through
		/// AddHandlers.
		/// </summary>
		private T resolvedValue;
		private Exception rejectionException;
		private List<Action<T>> resolveHandlers = new List<Action<T>>();
		private List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();

		object IEnumerator.Current
		{
			get { return null; }
		}

		/// <summary>
		/// Waiting in a coroutine (<c>yield return promise</c>) lasts while the promise is pending.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			return curState == Promise.State.Pending;
		}

		void IEnumerator.Reset()
		{
		}

		public static IPromise<T> Resolved(T value)
		{
			Promise<T> promise = new Promise<T>();
			promise.Resolve(value);
			return promise;
		}

		public static IPromise<T> Rejected(Exception exception)
		{
			Promise<T> promise = new Promise<T>();
			promise.Reject(exception);
			return promise;
		}

		/// <summary>
		/// Throws on a second settlement. The value is stored and the handler lists replaced before
		/// the loop, so a handler that chains onto this promise runs at once with value rather than
		/// being added to the list being walked.
		/// </summary>
		public void Resolve(T value)
		{
			if (curState != Promise.State.Pending)
			{
				throw new InvalidOperationException("Cannot resolve a promise that is already " + curState);
			}
			curState = Promise.State.Resolved;
			resolvedValue = value;
			List<Action<T>> handlers = resolveHandlers;
			ClearHandlers();
			for (int i = 0; i < handlers.Count; i++)
			{
				handlers[i](value);
			}
		}

		public void Reject(Exception exception)
		{
			if (curState != Promise.State.Pending)
			{
				throw new InvalidOperationException("Cannot reject a promise that is already " + curState);
			}
			curState = Promise.State.Rejected;
			rejectionException = exception;
			List<Action<Exception>> handlers = rejectHandlers;
			ClearHandlers();
			for (int i = 0; i < handlers.Count; i++)
			{
				handlers[i](exception);
			}
		}

		/// <summary>
		/// Passes the value on unchanged: a promise resolved with 5 yields one resolved with 5 once
		/// onResolved(5) returns, or one rejected with whatever it throws.
		/// </summary>
		public IPromise<T> Then(Action<T> onResolved)
		{
			Promise<T> result = new Promise<T>();
			AddHandlers(value =>
			{
				try
				{
					onResolved(value);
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

		public IPromise Then(Func<T, IPromise> onResolved)
		{
			Promise result = new Promise();
			AddHandlers(value =>
			{
				IPromise next;
				try
				{
					next = onResolved(value);
				}
				catch (Exception exception)
				{
					result.Reject(exception);
					return;
				}
				next.Then((Action)result.Resolve).Catch(result.Reject);
			}, result.Reject);
			return result;
		}

		public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved)
		{
			Promise<U> result = new Promise<U>();
			AddHandlers(value =>
			{
				IPromise<U> next;
				try
				{
					next = onResolved(value);
				}
				catch (Exception exception)
				{
					result.Reject(exception);
					return;
				}
				// result takes the inner promise's value, or its rejection through Catch.
				next.Then((Action<U>)result.Resolve).Catch(result.Reject);
			}, result.Reject);
			return result;
		}

		public IPromise<T> Catch(Action<Exception> onRejected)
		{
			Promise<T> result = new Promise<T>();
			// Using result.Resolve as the resolve handler keeps the value flowing past Catch on
			// success.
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

		public void Done(Action<T> onResolved)
		{
			// An exception thrown by onResolved is logged as well, since it rejects the Then
			// promise before Catch.
			Then(onResolved).Catch(UnityEngine.Debug.LogException);
		}

		private void AddHandlers(Action<T> onResolved, Action<Exception> onRejected)
		{
			switch (curState)
			{
				case Promise.State.Resolved:
					onResolved(resolvedValue);
					break;
				case Promise.State.Rejected:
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
			resolveHandlers = new List<Action<T>>();
			rejectHandlers = new List<Action<Exception>>();
		}
	}
}
