// Stand-in for the Kongregate SDK (Kongregate.KongregateManager): its events; the stand-in never raises them, as the guest never signs in.
using System;

namespace Kongregate
{
	public static class KongregateManager
	{
		public static event Action eventGameAuthChanged;

		public static event Action<string, string> eventPanelMessage;
	}
}
