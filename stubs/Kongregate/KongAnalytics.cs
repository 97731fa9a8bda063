// Stand-in for the Kongregate SDK (the Analytics of KongregateAPI): writes each event to the log; the common properties are not asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kongregate
{
	public class KongAnalytics
	{
		public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback)
		{
		}

		public void AddEvent(string collection, Dictionary<string, object> fields)
		{
			Debug.Log("Kongregate analytics: " + collection + " " + Json.Serialize(fields));
		}

		public void StartPurchase(string productId, int quantity, Dictionary<string, object> fields)
		{
			Debug.Log("Kongregate analytics: start purchase " + productId + " x" + quantity + " " + Json.Serialize(fields));
		}

		public void FinishPurchase(string resultCode, string data, Dictionary<string, object> fields, string signature = null)
		{
			Debug.Log("Kongregate analytics: finish purchase " + resultCode + " " + data + " " + Json.Serialize(fields));
		}

		public void GameUserUpdate(Dictionary<string, object> fields)
		{
			Debug.Log("Kongregate analytics: game user update " + Json.Serialize(fields));
		}
	}
}
