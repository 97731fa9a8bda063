// Stand-in for the Kongregate SDK (Kongregate.KongregateManager): its events; the guest never signs in, and a panel message (such as KONG_API_EVENT_PROMO_AWARD) comes only from a test's own SendPanelMessage call.
using System;

namespace Kongregate
{
	public static class KongregateManager
	{
		public static event Action eventGameAuthChanged;

		public static event Action<string, string> eventPanelMessage;

		public static void SendPanelMessage(string eventName, string payload)
		{
			if (eventPanelMessage != null)
			{
				eventPanelMessage(eventName, payload);
			}
		}
	}
}
