// Stand-in for the game's server and the Pangaea login in front of it: each device user a player of its own, answered plainly from Data/*.json and the state folder.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Mirage.GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string settingsPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "server.json");
			JObject settings = JObject.Parse(File.ReadAllText(settingsPath));
			string baseDirectory = Path.GetDirectoryName(Path.GetFullPath(settingsPath));

			PlayerStore.ClockOffset = (long?)settings["clockOffsetSeconds"] * 1000 ?? 0;
			SocketSession.MatchmakingSeconds = (double?)settings["matchmakingSeconds"] ?? 0;
			PlayerStore store = new PlayerStore(
				Path.Combine(baseDirectory, (string)settings["configFile"]),
				Path.Combine(baseDirectory, (string)settings["playerFile"]),
				Path.Combine(baseDirectory, (string)settings["stateFolder"]),
				(int)settings["turnSeconds"],
				settings["playResults"] as JArray);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://{0}:{1}/", settings["host"], settings["port"]));
			listener.Start();
			store.Address = string.Format("http://{0}:{1}", settings["host"], settings["port"]);
			Console.WriteLine("[GameServer] listening on {0}", listener.Prefixes.Count > 0 ? string.Join(" ", listener.Prefixes) : string.Empty);

			PangaeaEndpoint pangaea = new PangaeaEndpoint(store);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				Task.Run(() => pangaea.Handle(context));
			}
		}
	}
}
