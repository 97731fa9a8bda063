using System;

namespace Promises
{
	/// <summary>
	/// A value that is resolved or rejected later.
	/// A rejection skips every Then; a Catch runs its handler and passes the rejection on (or the handler's own exception).
	/// </summary>
	public interface IPromise<T>
	{
		/// <summary>
		/// The returned promise resolves with the same value once the callback has run.
		/// </summary>
		IPromise<T> Then(Action<T> onResolved);

		IPromise Then(Func<T, IPromise> onResolved);

		IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);

		IPromise<T> Catch(Action<Exception> onRejected);

		void Done(Action<T> onResolved);
	}
}
