using UnityEngine;

namespace Pelsara.Framework.BuildAutomation
{
	/// <summary>
	/// The version of the build, written by the build server.
	/// </summary>
	public class BuildServerConfigScriptableObject : ScriptableObject
	{
		/// <summary>
		/// Plain text; nothing here parses these values.
		/// </summary>
		public string bundleVersion;
		public string buildNumber;
	}
}
