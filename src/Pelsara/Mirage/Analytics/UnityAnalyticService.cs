/*
 * Sends Unity Analytics custom events that carry device details gathered once, when the service is
 * constructed. SendLatency copies those base details, adds the time since startup and the latency,
 * and passes the result to Unity's CustomEvent. A reporter registers one instance with the global
 * ServiceLocator before the first scene loads. RegisterServices and RemoveServices also let
 * callers add or remove an instance on any locator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Mirage.Analytics
{
  public class UnityAnalyticService
  {
    private Dictionary<string, object> baseData;

    public UnityAnalyticService()
    {
      baseData = new Dictionary<string, object>();
      baseData.Add("deviceModel", SystemInfo.deviceModel);
      baseData.Add("deviceType", SystemInfo.deviceType);
      baseData.Add("deviceName", SystemInfo.deviceName);
      baseData.Add("os", SystemInfo.operatingSystem);
    }

    public void SendLatency(int latency, float timeSinceBoot)
    {
      // Works on a copy so that per-event keys never build up in the shared baseData; adding them
      // to baseData directly would throw on the second call, when the same key is added again.
      var data = baseData.ToDictionary(entry => entry.Key, entry => entry.Value);
      data.Add("timeSinceStartup", timeSinceBoot);
      data.Add("latency", latency);
      Send("latency", data);
    }

    private void Send(string eventName, IDictionary<string, object> eventData)
    {
      UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
    }
  }

  public static class UnityAnalyticServiceReporter
  {
    /// <summary>
    /// Unity calls this automatically before the first scene loads, so the service is registered
    /// before any scene code runs.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Initialize()
    {
      RegisterServices(ServiceLocator.Instance);
    }

    public static void RegisterServices(ServiceLocator locator)
    {
      locator.RegisterInstance(new UnityAnalyticService());
    }

    public static void RemoveServices(ServiceLocator locator)
    {
      locator.Remove<UnityAnalyticService>();
    }
  }
}
