// Stand-in for the Kongregate SDK (the Mobile of KongregateAPI): the Kongregate panel is not there, so its calls are logged.
using UnityEngine;

namespace Kongregate
{
	public class KongMobile
	{
		public void OpenKongregateWindow(string target = null)
		{
			Debug.Log("Kongregate: open window " + (target ?? "home"));
		}

		public void ButtonSetNativeRendering(bool enabled)
		{
			Debug.Log("Kongregate: native button rendering " + enabled);
		}
	}
}
