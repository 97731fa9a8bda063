/*
 * Relays connection, login and error outcomes from code in this assembly to the subscribers of the
 * static events; each Dispatch method raises its event only when it has a subscriber.
 */
using System;

namespace Pelsara.Primus
{
	public static class PrimusClientEventManager
	{
		public static event Action<bool, string> ConnectedEvent;
		public static event Action<bool, string> LoginResultEvent;
		public static event Action<int, string> ErrorEvent;

		internal static void DispatchConnected(bool success, string message)
		{
			ConnectedEvent?.Invoke(success, message);
		}

		internal static void DispatchLoginResult(bool success, string token)
		{
			LoginResultEvent?.Invoke(success, token);
		}

		internal static void DispatchError(int errorCode, string message)
		{
			ErrorEvent?.Invoke(errorCode, message);
		}
	}
}
