/*
 * Settings asset loaded from Resources at PangaeaSettings, holding the list of environments and
 * the key of the chosen one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Pangaea.Client
{
	public class PangaeaSettings : ScriptableObject
	{
		public const string RESOURCE_PATH = "PangaeaSettings";

		[SerializeField]
		private List<PangaeaEnvironment> environments = new List<PangaeaEnvironment>();
		[SerializeField]
		private string currentEnvironment;

		public List<PangaeaEnvironment> Environments => environments;

		public string CurrentEnvironment
		{
			get { return currentEnvironment; }
			set { currentEnvironment = value; }
		}

		public PangaeaEnvironment GetCurrentEnvironment()
		{
			// Returns the first environment whose Key equals currentEnvironment exactly, or null
			// when none does.
			return environments.Find(e => e.Key == currentEnvironment);
		}
	}
}
