/*
 * Keeps one service per registration type in a shared instance that is created on first use, and
 * tracks which services are ready. Registering stores the service and clears its readiness. It
 * then wakes registration waiters and calls IOnServiceRegistered, and it marks the service ready
 * unless it is an IAsyncService that is not yet ready, which must call ReportInstanceReady later.
 * WaitForInstance calls back at once or queues a one-shot listener that NotifyListeners fires and
 * drops.
 */
using System;
using System.Collections.Generic;

namespace Pelsara.Framework.Core.ServiceLocator
{
	/// <summary>
	/// Holds the services of the game by the type they were registered under.
	/// A service that is not an <see cref="IAsyncService"/> is ready as soon as it is registered.
	/// </summary>
	public class ServiceLocator
	{
		private static ServiceLocator instance;

		/// <summary>
		/// Keyed by typeof(T) at registration, so a service registered as an interface is found
		/// only through that interface.
		/// </summary>
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
		private readonly HashSet<Type> readyServices = new HashSet<Type>();
		private readonly Dictionary<Type, List<Action<object>>> registeredListeners = new Dictionary<Type, List<Action<object>>>();
		private readonly Dictionary<Type, List<Action<object>>> readyListeners = new Dictionary<Type, List<Action<object>>>();

		public static ServiceLocator Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ServiceLocator();
				}
				return instance;
			}
		}

		public void RegisterInstance<T>(T service)
		{
			Type type = typeof(T);
			// A second registration of the type overwrites the first and clears readiness, so an
			// async service must report ready again.
			services[type] = service;
			readyServices.Remove(type);
			NotifyListeners(registeredListeners, type, service);

			IOnServiceRegistered onRegistered = service as IOnServiceRegistered;
			if (onRegistered != null)
			{
				onRegistered.OnServiceRegistered();
			}

			IAsyncService asyncService = service as IAsyncService;
			if (asyncService == null || asyncService.IsServiceReady)
			{
				ReportInstanceReady<T>(service);
			}
		}

		public void ReportInstanceReady<T>(T service)
		{
			Type type = typeof(T);
			// Reporting a type that is not registered does nothing.
			if (!services.ContainsKey(type))
			{
				return;
			}
			readyServices.Add(type);
			NotifyListeners(readyListeners, type, service);
		}

		public void Remove<T>()
		{
			Type type = typeof(T);
			// Pending listeners stay, so waiters for the type are still called if it is registered
			// again.
			services.Remove(type);
			readyServices.Remove(type);
		}

		public bool HasService<T>()
		{
			return services.ContainsKey(typeof(T));
		}

		public T GetService<T>(bool required = false)
		{
			object service;
			if (services.TryGetValue(typeof(T), out service))
			{
				return (T)service;
			}
			if (required)
			{
				throw new InvalidOperationException("Service " + typeof(T).Name + " is not registered.");
			}
			return default(T);
		}

		internal bool IsInState<T>(ServiceInstanceState state)
		{
			Type type = typeof(T);
			return state == ServiceInstanceState.Ready ? readyServices.Contains(type) : services.ContainsKey(type);
		}

		internal void WaitForInstance<T>(Action<T> callback, ServiceInstanceState state)
		{
			if (IsInState<T>(state))
			{
				callback(GetService<T>());
				return;
			}

			Dictionary<Type, List<Action<object>>> listeners = state == ServiceInstanceState.Ready ? readyListeners : registeredListeners;
			List<Action<object>> list;
			if (!listeners.TryGetValue(typeof(T), out list))
			{
				list = new List<Action<object>>();
				listeners.Add(typeof(T), list);
			}
			// Wraps the typed callback so one list type can hold waiters for any service type.
			list.Add(service => callback((T)service));
		}

		private static void NotifyListeners(Dictionary<Type, List<Action<object>>> listeners, Type type, object service)
		{
			List<Action<object>> list;
			if (!listeners.TryGetValue(type, out list))
			{
				return;
			}
			// Taken out of the map before the calls, so each listener fires once.
			listeners.Remove(type);
			for (int i = 0; i < list.Count; i++)
			{
				list[i](service);
			}
		}
	}
}
