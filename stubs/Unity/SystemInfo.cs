// Stand-in for the Unity engine (UnityEngine.SystemInfo): describes the machine the stand-in runs on.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;

		public static string deviceName { get; set; } = Environment.MachineName;

		public static string deviceModel { get; set; } = "Stand-in device";

		public static string deviceUniqueIdentifier { get; set; } = "stand-in-device-" + Environment.MachineName;

		/// <summary>
		/// A fixed 4096 MB here; Unity reports the machine's real memory.
		/// </summary>
		public static int systemMemorySize
		{
			get { return 4096; }
		}
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}
}
