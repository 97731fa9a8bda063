/*
 * Runs the game server DLL as a dotnet child process. It reads server.json from the test output
 * folder, sets the port and state folder, resolves the config and player files against that folder
 * and can write a changed copy of the config named after the port. The settings go to a temporary
 * file named after the port, and the constructor waits up to ten seconds for a "listening" line.
 * Dispose kills the process tree and deletes the temporary files, plus the state folder when the
 * process made its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Mirage.Tests
{
	/// <summary>
	/// The stand-in game server (stubs/GameServer, built beside the tests) run as a child process on a free port,
	/// with the settings of its server.json otherwise; its players' state goes to the state folder given, else to one of its own removed when it stops.
	/// </summary>
	public sealed class GameServerProcess : IDisposable
	{
		private readonly Process process;
		private bool disposed;
		private readonly string settingsFile;
		private readonly string configFile;
		private readonly string ownStateFolder;

		private GameServerProcess(int port, Action<JObject> changeSettings, Action<JObject> changeConfig, string stateFolder)
		{
			Port = port;
			JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json")));
			settings["port"] = port;
			// A folder name is made here only when none is given, and only that folder is deleted
			// in Dispose, so a caller's folder survives restarts.
			settings["stateFolder"] = stateFolder ?? (ownStateFolder = Path.Combine(Path.GetTempPath(), "mirage-state-" + Guid.NewGuid().ToString("N")));
			// Resolving the path first places the changed config copy in the same directory as the
			// original.
			settings["configFile"] = Path.Combine(AppContext.BaseDirectory, (string)settings["configFile"]);
			if (changeConfig != null)
			{
				JObject config = JObject.Parse(File.ReadAllText((string)settings["configFile"]));
				changeConfig(config);
				settings["configFile"] = configFile = Path.Combine(Path.GetDirectoryName((string)settings["configFile"]), "config-" + port + ".json");
				File.WriteAllText(configFile, config.ToString());
			}
			// The callback runs after the port and state folder are set, so it can override them.
			// It runs before playerFile is resolved, so a playerFile it sets is still combined
			// with the base directory.
			changeSettings?.Invoke(settings);
			settings["playerFile"] = PlayerFile = Path.Combine(AppContext.BaseDirectory, (string)settings["playerFile"]);
			settingsFile = Path.Combine(Path.GetTempPath(), "mirage-server-" + port + ".json");
			File.WriteAllText(settingsFile, settings.ToString());

			ProcessStartInfo startInfo = new ProcessStartInfo("dotnet");
			startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Mirage.GameServer.dll"));
			startInfo.ArgumentList.Add(settingsFile);
			startInfo.RedirectStandardOutput = true;
			startInfo.UseShellExecute = false;

			ManualResetEventSlim listening = new ManualResetEventSlim();
			process = new Process { StartInfo = startInfo };
			process.OutputDataReceived += (sender, line) =>
			{
				// A null line means standard output has closed, for example because the process
				// exited, so the wait ends then instead of running out the ten seconds.
				if (line.Data == null || line.Data.Contains("listening"))
				{
					listening.Set();
				}
			};
			process.Start();
			process.BeginOutputReadLine();
			// The result of Wait is not checked, so the constructor returns after at most ten
			// seconds whether or not the server is listening.
			listening.Wait(TimeSpan.FromSeconds(10));
		}

		public int Port { get; }

		public string PlayerFile { get; }

		public static GameServerProcess Start(int port = 0, Action<JObject> changeSettings = null, Action<JObject> changeConfig = null, string stateFolder = null)
		{
			return new GameServerProcess(port == 0 ? FreePort() : port, changeSettings, changeConfig, stateFolder);
		}

		public static int FreePort()
		{
			// Binding to port 0 makes the system choose a free loopback port, which is read back
			// and released at once.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			// The flag makes a second Dispose do nothing.
			if (disposed)
			{
				return;
			}
			disposed = true;
			if (!process.HasExited)
			{
				// Kill(true) ends the whole process tree and not just the dotnet host.
				process.Kill(true);
				process.WaitForExit();
			}
			process.Dispose();
			File.Delete(settingsFile);
			if (configFile != null)
			{
				File.Delete(configFile);
			}
			if (ownStateFolder != null && Directory.Exists(ownStateFolder))
			{
				Directory.Delete(ownStateFolder, true);
			}
		}
	}
}
