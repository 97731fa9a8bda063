/*
 * Writes a label of bundle version, build number and upper-cased environment name at Awake, so
 * version 1.4, build 12 and environment dev show as v1.4.12: DEV.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.BuildAutomation;
using Pelsara.Pangaea.Client;
using System;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.Multiplayer
{
	public class VersionInfo : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI version;

		[SerializeField]
		private BuildServerConfigScriptableObject buildserverConfig;

		protected ServiceReference<IPangaeaClient> pangeaService;

		private void Awake()
		{
			version.text = $"v{buildserverConfig.bundleVersion}.{buildserverConfig.buildNumber}: {pangeaService.Reference.Settings.CurrentEnvironment.ToUpper()}";
		}
	}
}
