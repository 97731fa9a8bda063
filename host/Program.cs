using System;
using System.IO;
using Pelsara.Framework.Core;
using UnityEngine;

namespace Mirage.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "PlayerData");
			EngineLoop.RunInitializeOnLoadMethods(typeof(ApplicationServices).Assembly);
			ApplicationServices services = ApplicationServices.Instance;
			EngineLoop.Tick(DeviceInput.FrameSeconds);
			DeviceInput.RunConsole();
			EngineLoop.Shutdown();
			return 0;
		}
	}
}
