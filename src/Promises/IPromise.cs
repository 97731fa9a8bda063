using System;

namespace Promises
{
	/// <summary>
	/// A value-less result that is resolved or rejected later.
	/// A rejection skips every Then; a Catch runs its handler and passes the rejection on (or the handler's own exception).
	/// </summary>
	public interface IPromise
	{
		IPromise Then(Action onResolved);

		/// <summary>
		/// The returned promise settles once the promise returned by the callback does.
		/// </summary>
		IPromise Then(Func<IPromise> onResolved);

		IPromise<T> Then<T>(Func<IPromise<T>> onResolved);

		/// <summary>
		/// The returned promise resolves with the value the callback returns.
		/// </summary>
		IPromise<T> Then<T>(Func<T> onResolved);

		IPromise Catch(Action<Exception> onRejected);

		/// <summary>
		/// Ends a chain: a rejection that reaches it is logged.
		/// </summary>
		void Done(Action onResolved);
	}
}
