/*
 * Component that exposes two tweak panel actions under "Crashlytics": one sends a non-fatal error
 * report, the other forces a crash.
 */
using UnityEngine;
using Fabric.Crashlytics;
using Pelsara.Framework.TweakPanel;

namespace Pelsara.Mirage.Fabric
{
  [TweakableClass("Crashlytics")]
  public class CrashlyticsManager : MonoBehaviour
  {
    [TweakAction] void ThrowNonFatal()
    {
      // The global:: prefix is required because the enclosing Pelsara.Mirage.Fabric namespace
      // would otherwise hide the top-level Fabric namespace.
      global::Fabric.Crashlytics.Crashlytics.ThrowNonFatal();
    }

    [TweakAction] void Crash()
    {
      global::Fabric.Crashlytics.Crashlytics.Crash();
    }
  }
}
