using System;
using System.IO;
using System.Reflection;
using Mirage.Host;
using Newtonsoft.Json.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Pangaea.Client;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	/// <summary>
	/// The game as the start runs it: the stand-in server on a free port, a new device (an empty player data folder),
	/// the scenes booted by the host's code and frames run in real time. Disposing quits the game and stops the server; its state folder goes too.
	/// </summary>
	public sealed class GameHarness : IDisposable
	{
		/// <summary>
		/// Read at field initialisation, before the constructor points persistentDataPath at the
		/// new device, so Dispose can put back the value the earlier tests had.
		/// </summary>
		private readonly string previousDataPath = Application.persistentDataPath;
		/// <summary>
		/// A new GUID per harness ("N" gives 32 hex digits, no hyphens), so no two harnesses share
		/// player data or server state.
		/// </summary>
		private readonly string dataPath = Path.Combine(Path.GetTempPath(), "mirage-game-" + Guid.NewGuid().ToString("N"));
		private readonly string stateFolder = Path.Combine(Path.GetTempPath(), "mirage-state-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The port the game's settings held before this harness; Dispose hands it back to the
		/// game.
		/// </summary>
		private readonly int previousPort;
		private readonly Action<JObject> changeSettings;

		// The changes, if any, go to the server's settings (server.json) and its game config (Data/config.json).
		public GameHarness(Action<JObject> changeSettings = null, Action<JObject> changeConfig = null)
		{
			// Reset the loop and the leftover statics before anything boots, so nothing from an
			// earlier harness in this test process reaches this game.
			EngineLoop.Reset();
			ClearStatics();
			Application.persistentDataPath = dataPath;
			// Read before UseServerPort points the game at this harness's server.
			previousPort = Resources.Load<PangaeaSettings>(PangaeaSettings.RESOURCE_PATH).GetCurrentEnvironment().Port;
			this.changeSettings = changeSettings;
			// Port 0 makes Start pick a free port. The settings change is kept for RestartServer,
			// which applies it again.
			Server = GameServerProcess.Start(0, changeSettings, changeConfig, stateFolder);
			// Must come before Boot, or the game would connect to the port from its settings.
			Program.UseServerPort(Server.Port);
			Program.Boot();
		}

		public GameServerProcess Server { get; private set; }

		public static T Service<T>()
		{
			return ServiceLocator.Instance.GetService<T>();
		}

		public bool RunUntil(Func<bool> condition, float seconds = 15f)
		{
			return Program.RunUntil(condition, seconds);
		}

		// Runs frames until the screen shows the text (true), or the seconds have passed (false).
		public bool RunUntilScreenShows(string text, float seconds = 15f)
		{
			return RunUntil(() => Screen().Contains(text), seconds);
		}

		public void Tap(string path)
		{
			string output = Execute("tap " + path);
			// A device error becomes an exception here, so a wrong path fails at the call rather
			// than as a later timeout.
			if (output.Contains("error:"))
			{
				throw new InvalidOperationException(output.Trim());
			}
		}

		public void Drag(string fromPath, string toPath)
		{
			// The paths go in double quotes so the device reads each as one argument; a path
			// holding a double quote itself would not survive this.
			string output = Execute("drag \"" + fromPath + "\" \"" + toPath + "\"");
			if (output.Contains("error:"))
			{
				throw new InvalidOperationException(output.Trim());
			}
		}

		public void Type(string path, string text)
		{
			string output = Execute("type \"" + path + "\" \"" + text + "\"");
			if (output.Contains("error:"))
			{
				throw new InvalidOperationException(output.Trim());
			}
		}

		public string Screen()
		{
			return Execute("screen");
		}

		// Runs from the main menu into a casual match until the player's turn has started; returns the screen then.
		public string StartCasualMatch()
		{
			// Each wait passes the screen as the failure message, so a timeout shows what was
			// visible at the time.
			Assert.True(RunUntilScreenShows("UI/MainMenuWindow/Deck/DeckButton(Clone)"), Screen());
			Tap("UI/MainMenuWindow/PlayButton");
			Tap("UI/BattleModeStartWindow/CasualButton");
			Assert.True(RunUntilScreenShows("UI/BattleModeStartWindow/DeckSelect/Deck/DeckButton(Clone)"), Screen());
			Tap("UI/BattleModeStartWindow/DeckSelect/StartButton/TextButton(Clone)");
			Assert.True(RunUntilScreenShows("UI/GameplayWindow/DoneButton [button] \"End turn\"", 30f), Screen());
			return Screen();
		}

		// The device's path of an object: names from the root, the Nth active sibling of one name as NAME#N.
		public static string PathOf(Transform target)
		{
			// A root object gets no #N suffix, and the recursion stops there.
			if (target.parent == null)
			{
				return target.name;
			}
			// Counting starts at 1 and covers only earlier siblings that share the name and are
			// active; the target itself counts whether active or not. Example: siblings A, B
			// (inactive), B, then the target B give "B#2".
			int n = 1;
			for (int i = 0; target.parent.GetChild(i) != target; i++)
			{
				GameObject sibling = target.parent.GetChild(i).gameObject;
				n += sibling.name == target.name && sibling.activeInHierarchy ? 1 : 0;
			}
			return PathOf(target.parent) + "/" + target.name + "#" + n;
		}

		public void StopServer()
		{
			// GameServerProcess.Dispose returns early on a second call, so Dispose may still run
			// after StopServer.
			Server.Dispose();
		}

		// A server again on the same port, settings and state folder, as after a restart: it knows only what it keeps of the players.
		public void RestartServer()
		{
			// Port stays readable on the disposed object. Only the settings change is passed
			// again; the config change is not, so the restarted server reads the config file named
			// in server.json.
			Server = GameServerProcess.Start(Server.Port, changeSettings, stateFolder: stateFolder);
		}

		// Quits the game and starts it again on the same device against the same server, as a player reopening the app;
		// with restartServer, the server is stopped and started again in between, as ./start does.
		public void RestartGame(bool restartServer = false)
		{
			// Steps in the same order as the constructor. Port and data path are left as they are,
			// so the game comes back on the same device and port.
			Program.Stop();
			EngineLoop.Reset();
			ClearStatics();
			if (restartServer)
			{
				StopServer();
				RestartServer();
			}
			Program.Boot();
		}

		private static string Execute(string command)
		{
			StringWriter output = new StringWriter();
			// DeviceInput.Output is static, so only one command may run at a time. The finally
			// block detaches the writer even when Execute throws.
			DeviceInput.Output = output;
			try
			{
				DeviceInput.Execute(command);
			}
			finally
			{
				DeviceInput.Output = null;
			}
			return output.ToString();
		}

		public void Dispose()
		{
			// The game stops before its server, so the game's own quit does not run while the
			// server is gone.
			Program.Stop();
			EngineLoop.Reset();
			ClearStatics();
			Server.Dispose();
			// The port and the data path go back so that code running later sees the game's own
			// settings.
			Program.UseServerPort(previousPort);
			Application.persistentDataPath = previousDataPath;
			try
			{
				Directory.Delete(dataPath, true);
				Directory.Delete(stateFolder, true);
			}
			catch (IOException)
			{
			}
		}

		// What a quit leaves behind in statics of the game's code, which a new process would not have:
		// the services that no reporter removes, the socket subscriptions of the message registry and the running tweens.
		private static void ClearStatics()
		{
			DG.Tweening.DOTween.Clear();
			// A new process knows no match models; a match left unfinished would otherwise lend its cards and players to the next.
			Pelsara.Mirage.Client.ClientModel.ClearAll();
			// Nor the ambient handlers of earlier games' music managers, which would start their own ambient in the next match.
			Pelsara.Mirage.SceneManagement.EnvironmentLoader.onLoadedCallBack = null;
			// The fields are found by name through reflection; if one is renamed, GetField returns
			// null and this throws a NullReferenceException. Setting "instance" to null drops
			// every service registered with the old locator.
			typeof(ServiceLocator).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			FieldInfo subscriptions = typeof(MessageTypeListenerRegistry).GetField("subscriptions", BindingFlags.Static | BindingFlags.NonPublic);
			((System.Collections.IDictionary)subscriptions.GetValue(null)).Clear();
		}
	}
}
