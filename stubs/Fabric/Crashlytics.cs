// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): no crash reporting here; a test crash or non-fatal is only logged.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void ThrowNonFatal()
		{
			Debug.LogError("Crashlytics: non-fatal test exception");
		}

		public static void Crash()
		{
			Debug.LogError("Crashlytics: test crash");
		}
	}
}
