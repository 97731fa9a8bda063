/*
 * Registers one PangaeaClient as IPangaeaClient with the service locator before the first scene
 * loads, so service references can resolve it from the start.
 */
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;

namespace Pelsara.Pangaea.Client
{
	public static class PangaeaClientReporter
	{
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void Initialize()
		{
			ServiceLocator.Instance.RegisterInstance<IPangaeaClient>(new PangaeaClient());
		}
	}
}
