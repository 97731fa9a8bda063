using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.GameActivities;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Pangaea.Client;
using Pelsara.Pangaea.Client.Requests;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	// The login path of SplashWindow against a real socket: services registered as ServiceReporter does, frames run in wall-clock time.
	public class NetworkTests : IDisposable
	{
		private readonly MultiplayerService multiplayerService = new MultiplayerService();
		private readonly PangaeaEnvironment environment;
		private readonly int settingsPort;

		public NetworkTests()
		{
			EngineLoop.Reset();
			PangaeaClient pangaeaClient = new PangaeaClient();
			GameObject services = new GameObject("Services");

			ServiceLocator locator = ServiceLocator.Instance;
			locator.RegisterInstance<IPangaeaClient>(pangaeaClient);
			locator.RegisterInstance<UnityAnalyticService>(new UnityAnalyticService());
			locator.RegisterInstance<MirageGameActivitiesService>(services.AddComponent<MirageGameActivitiesService>());
			locator.RegisterInstance<GamePrimusClient>(services.AddComponent<GamePrimusClient>());
			locator.RegisterInstance<MultiplayerService>(multiplayerService);

			environment = pangaeaClient.Settings.GetCurrentEnvironment();
			settingsPort = environment.Port;
		}

		public void Dispose()
		{
			multiplayerService.Disconnect();
			UsePort(settingsPort);
		}

		[Fact]
		public void ConnectLogsInAndTheServerSendsThePlayersStartupData()
		{
			using (GameServerProcess server = GameServerProcess.Start())
			{
				UsePort(server.Port);
				multiplayerService.Connect();
				RunFramesUntil(() => multiplayerService.IsConnected);
				Assert.True(multiplayerService.IsConnected);

				ServerStartupData startupData = null;
				PlayerPrefs.DeleteKey(StartupDataListener.CONFIG_HASH);
				multiplayerService.ListenOnce<StartupDataListener, ServerStartupData>(data => startupData = data);
				multiplayerService.RequestStartupData();
				RunFramesUntil(() => startupData != null);

				JObject player = JObject.Parse(File.ReadAllText(server.PlayerFile));
				Assert.NotNull(startupData);
				Assert.Equal(player["cards"].Select(card => (string)card["cardId"]), startupData.UserCollection.Select(card => card.Id));
				Assert.Equal((int)player["resources"]["soft"], startupData.UserResources.Single(resource => resource.Id == "soft").Amount);
			}
		}

		[Fact]
		public void ConnectIsRejectedWithARefusedConnectionWhenNoServerListens()
		{
			UsePort(GameServerProcess.FreePort());
			Exception error = null;
			multiplayerService.Connect().Catch(exception => error = exception);
			RunFramesUntil(() => error != null);

			RequestException refused = Assert.IsType<RequestException>(error);
			Assert.Equal(StatusCode.REFUSED_CONNECTION, refused.Type);
			Assert.False(multiplayerService.IsConnected);
		}

		private void UsePort(int port)
		{
			JsonUtility.FromJsonOverwrite("{\"port\":" + port + "}", environment);
		}

		private static void RunFramesUntil(Func<bool> done)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
			{
				EngineLoop.Tick(DeviceInput.FrameSeconds);
				Thread.Sleep(5);
			}
		}
	}
}
