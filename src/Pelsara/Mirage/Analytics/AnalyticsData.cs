/*
 * Analytics data storage keyed by AnalyticsDataKey, initialized with a fixed string when the
 * runtime loads.
 */
using Pelsara.Mirage.Data;
using UnityEngine;

namespace Pelsara.Mirage.Analytics
{
	public class AnalyticsData : DataStorage<AnalyticsDataKey>
	{
		[RuntimeInitializeOnLoadMethod]
		private static void Initialize()
		{
			AnalyticsData.Initialize("MIRAGE_ANALYTICS_DATA");
		}
	}
}
