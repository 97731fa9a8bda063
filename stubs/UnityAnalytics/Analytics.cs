// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): custom events are written to the log.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Unity analytics: " + customEventName + " " + JsonConvert.SerializeObject(eventData));
			return AnalyticsResult.Ok;
		}
	}
}
