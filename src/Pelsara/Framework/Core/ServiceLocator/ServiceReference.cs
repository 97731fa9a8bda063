using System;

namespace Pelsara.Framework.Core.ServiceLocator
{
	/// <summary>
	/// Looks a service up in the <see cref="ServiceLocator"/> when it is first asked for.
	/// A struct, so a field works without being set.
	/// </summary>
	public struct ServiceReference<T>
	{
		private T cachedReference;

		public T Reference
		{
			get
			{
				// Asks the locator on every access and refreshes the cache. Gives default(T) while
				// nothing is registered.
				cachedReference = ServiceLocator.Instance.GetService<T>();
				return cachedReference;
			}
		}

		/// <summary>
		/// The service as it was last looked up, without asking the locator again.
		/// </summary>
		public T CachedReference
		{
			get { return cachedReference; }
		}

		public bool IsReady
		{
			get { return ServiceLocator.Instance.IsInState<T>(ServiceInstanceState.Ready); }
		}

		/// <summary>
		/// By default this waits for registration, not for readiness.
		/// </summary>
		public void WaitForInstance(Action<T> callback, ServiceInstanceState state = ServiceInstanceState.Registered)
		{
			ServiceLocator.Instance.WaitForInstance(callback, state);
		}
	}
}
