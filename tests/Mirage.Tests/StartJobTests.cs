/*
 * Runs the game's start through GameHarness and checks what it builds: which concrete service
 * types are registered, the windows the window manager holds, login and connection, the startup
 * data in the services and the main menu, the server clock, turn timing, reconnects and the
 * maintenance popups. Several tests stop the server or restart the game partway through to check
 * the popups and retries that follow. Expected values are read from the player file the server
 * uses, so the tests follow whatever data it holds. The one test that subscribes to static events
 * removes its handlers in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Audio;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.EditorTools;
using Pelsara.Mirage.GameActivities;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Ranking;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.Multiplayer.Trials;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.Shop;
using Pelsara.Mirage.StateMachine.Game;
using Pelsara.Mirage.Timers;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Mirage.UI.Windows.Gameplay;
using Pelsara.Pangaea.Client;
using Pelsara.Primus;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	// The first commit's code run as the start runs it, against the stand-in server.
	public class StartJobTests
	{
		[Fact]
		public void BootRegistersTheRealServicesAndTheWindowManagerHoldsTheScenesWindows()
		{
			using (GameHarness game = new GameHarness())
			{
				// Services are registered while the game starts, so this waits until
				// MultiplayerService is present before checking the others.
				Assert.True(game.RunUntil(() => GameHarness.Service<MultiplayerService>() != null), "no services");
				// Each row holds the type asked for and the exact concrete type expected. The
				// interface rows check which implementations are bound to them.
				Type[][] services =
				{
					new[] { typeof(IGrid), typeof(SquareGrid) },
					new[] { typeof(GamePrimusClient), typeof(GamePrimusClient) },
					new[] { typeof(MultiplayerService), typeof(MultiplayerService) },
					new[] { typeof(UserDataService), typeof(UserDataService) },
					new[] { typeof(ICardConfigManager), typeof(RemoteCardConfigManager) },
					new[] { typeof(ICardCollectionManager), typeof(RemoteCardCollectionManager) },
					new[] { typeof(IDeckManager), typeof(RemoteDeckManager) },
					new[] { typeof(IGameService), typeof(RemoteGameService) },
					new[] { typeof(IResourceService), typeof(RemoteResourceService) },
					new[] { typeof(IShopService), typeof(RemoteShopService) },
					new[] { typeof(IRankingService), typeof(RankingService) },
					new[] { typeof(ITrialsService), typeof(TrialsService) },
					new[] { typeof(RandomNumberService), typeof(RandomNumberService) },
					new[] { typeof(GameDataService), typeof(GameDataService) },
					new[] { typeof(GameStateMachine), typeof(GameStateMachine) },
					new[] { typeof(QuestService), typeof(QuestService) },
					new[] { typeof(TimerService), typeof(TimerService) },
					new[] { typeof(CampaignService), typeof(CampaignService) },
					new[] { typeof(ILocalizationService), typeof(StormboundLocalizationService) },
					new[] { typeof(StormboundLocalizationService), typeof(StormboundLocalizationService) },
					new[] { typeof(IAudioService), typeof(AudioManager) },
					new[] { typeof(IMusicService), typeof(MusicManager) },
					new[] { typeof(StoreService), typeof(StoreService) },
					new[] { typeof(CameraController), typeof(CameraController) },
					new[] { typeof(BackgroundController), typeof(BackgroundController) },
					new[] { typeof(KongAnalyticsService), typeof(KongAnalyticsService) },
					new[] { typeof(MirageGameActivitiesService), typeof(MirageGameActivitiesService) }
				};
				foreach (Type[] service in services)
				{
					// Service is generic, so reflection builds a closed method for each row. The
					// null target works because Service is static.
					object registered = typeof(GameHarness).GetMethod("Service").MakeGenericMethod(service[0]).Invoke(null, null);
					// The types must match exactly, so a subclass also fails. The message names
					// the type found, or says nothing was registered.
					Assert.True(registered != null && registered.GetType() == service[1], service[0].Name + " is " + (registered?.GetType().Name ?? "not registered"));
				}

				// The window manager gets its own wait.
				Assert.True(game.RunUntil(() => GameHarness.Service<IWindowService>() != null), "no window manager");
				WindowManager windowManager = (WindowManager)GameHarness.Service<IWindowService>();
				// true takes in inactive windows, which are most of a scene's windows at any
				// moment.
				Window[] sceneWindows = windowManager.GetComponentsInChildren<Window>(true);
				Assert.NotEmpty(sceneWindows);
				// Sorting both sides by name makes the comparison ignore order. The manager's list
				// must match the windows under it one for one.
				Assert.Equal(sceneWindows.OrderBy(w => w.name), windowManager.AllWindows.OrderBy(w => w.name));
			}
		}

		[Fact]
		public void LogsInAsTheSignedInPlayerAndConnects_WithTheServerDownTheNoNetworkPopupRetries()
		{
			using (GameHarness game = new GameHarness())
			{
				int connections = 0;
				// Counts only successful connections, so the failed first attempt adds nothing.
				Action<bool, string> onConnected = (success, message) => connections += success ? 1 : 0;
				PrimusClientEventManager.ConnectedEvent += onConnected;
				bool signedIn = false;
				// Matches the log prefix as spelled. |= keeps the flag true once it has been seen.
				Action<string, string, LogType> onLog = (message, stackTrace, type) => signedIn |= message.StartsWith("[SOCIAL] Login succesfull");
				Debug.OnLogEvent += onLog;
				try
				{
					// The server is stopped right after the harness is built, so the first
					// connection attempt fails.
					game.StopServer();
					Assert.True(game.RunUntilScreenShows("Could not connect to the game server."), game.Screen());
					Assert.Equal(0, connections);

					game.RestartServer();
					// With the server back, the no-network popup's first button retries the
					// connection.
					game.Tap("Splash/InfoPopup/InfoPopup(Clone)/Button1/TextButton(Clone)");
					Assert.True(game.RunUntil(() => connections == 1), "no ConnectedEvent after the retry");
					// The client's user id must be the profile uid from the player file.
					Assert.Equal((string)JObject.Parse(File.ReadAllText(game.Server.PlayerFile))["profile"]["uid"], GameHarness.Service<IPangaeaClient>().User.userId);
					Assert.True(game.RunUntilScreenShows("MainMenuWindow"), game.Screen());
					Assert.True(signedIn, "the login did not add the signed-in player's service credentials");
				}
				finally
				{
					// The events are static, so a handler left behind would keep writing into this
					// test's locals during later tests.
					PrimusClientEventManager.ConnectedEvent -= onConnected;
					Debug.OnLogEvent -= onLog;
				}
			}
		}

		[Fact]
		public void StartupDataReachesTheServicesAndTheMainMenuShowsThePlayersData()
		{
			using (GameHarness game = new GameHarness())
			{
				JObject player = JObject.Parse(File.ReadAllText(game.Server.PlayerFile));
				JObject deck = (JObject)player["decks"][0];
				// Waits for the first deck's button in the main menu, labelled with that deck's
				// name from the player file.
				Assert.True(game.RunUntilScreenShows("MainMenuWindow/Deck/DeckButton(Clone) [button] \"" + deck["name"] + "\""), game.Screen());

				Assert.Equal((string)player["profile"]["uid"], GameHarness.Service<UserDataService>().UserData.UserID);
				// Every card id in the file must be in the collection.
				Assert.All(player["cards"], card => Assert.True(GameHarness.Service<ICardCollectionManager>().Contains((string)card["cardId"])));
				Assert.Equal((int)player["resources"]["soft"], GameHarness.Service<IResourceService>().GetAmount("soft"));
				DeckTemplate deckTemplate = GameHarness.Service<IDeckManager>().GetDeck((string)deck["deckId"]);
				// The deck's card ids must match the file's in the same order.
				Assert.Equal(deck["cards"].Select(card => (string)card), deckTemplate.CardIds);
			}
		}

		[Fact]
		public void TimerServiceKeepsTheServersClockNotTheDevices()
		{
			TimeSpan serverAhead = TimeSpan.FromHours(1);
			// The clockOffsetSeconds setting of 3600 seconds puts the server an hour ahead of the
			// device's clock.
			using (GameHarness game = new GameHarness(settings => settings["clockOffsetSeconds"] = serverAhead.TotalSeconds))
			{
				Assert.True(game.RunUntilScreenShows("MainMenuWindow"), game.Screen());
				game.RunUntil(() => false, 1f); // the answer to TimerService's own request for the time
				// The server time must be within 3 seconds either way of the device's UTC time
				// plus one hour. Keeping the device's own time would be about 3600 seconds off.
				Assert.InRange((GameHarness.Service<TimerService>().CurrentServerTime - (DateTime.UtcNow + serverAhead)).TotalSeconds, -3, 3);
			}
		}

		[Fact]
		public void AfterAPlayInTheFirstTurnTheLocalTurnStillRunsOut_TheServerThenEndsIt()
		{
			// Turns of 20 seconds keep the waits below short.
			using (GameHarness game = new GameHarness(settings => settings["turnSeconds"] = 20))
			{
				game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				Tile tile = Enumerable.Range(0, gameService.GameBoard.Count).Select(i => gameService.GameBoard[i]).First(t => t.TileObject == null && t.Coordinates.y == 1);
				// Plays the card through the service rather than a drag: a 1-mana card that needs
				// a target, onto an empty tile in row 1.
				gameService.PlayCard(gameService.LocalPlayer.Hand.First(c => c.ManaCost == 1 && c.NeedsTarget()), tile);
				// The unit must reach the tile and End turn must be interactable again.
				Assert.True(game.RunUntil(() => tile.Unit != null) && game.RunUntilScreenShows("UI/GameplayWindow/DoneButton [button] \"End turn\""), game.Screen());
				// The turn clock keeps running after the play, so between 2 and 20 seconds are
				// left.
				Assert.InRange(GameHarness.Service<TimerService>().RemainingTurnTime.TotalSeconds, 2, 20);
				HandVisualsController hand = UnityEngine.Object.FindObjectOfType<HandVisualsController>();
				// Once the time runs out the hand is inactive and the done button is not
				// interactable.
				Assert.True(game.RunUntil(() => !hand.IsHandActive && game.Screen().Contains("UI/GameplayWindow/DoneButton [button, not interactable]")), game.Screen());
				// When the next own turn starts, the hand is active again, mana shows 4 and End
				// turn is back.
				Assert.True(game.RunUntil(() => hand.IsHandActive && game.Screen().Contains("UI/GameplayWindow/LocalMana/Label \"4\"") && game.Screen().Contains("UI/GameplayWindow/DoneButton [button] \"End turn\"")), game.Screen());

				// A turn that runs out while the server is down has ended when the match is continued.
				DateTime deadline = DateTime.UtcNow + GameHarness.Service<TimerService>().RemainingTurnTime + TimeSpan.FromSeconds(2);
				game.StopServer();
				game.RunUntil(() => DateTime.UtcNow > deadline, 25f);
				// Restarts the game and the server together. The Continue it? popup offers to
				// resume the running match.
				game.RestartGame(restartServer: true);
				Assert.True(game.RunUntilScreenShows("Continue it?", 30f), game.Screen());
				game.Tap("UI/InfoPopupWindow/InfoPopup/InfoPopup(Clone)/Button1/TextButton(Clone)");
				// Mana of 5 means a later turn has begun, so the turn that ran out while the
				// server was down counts as ended.
				Assert.True(game.RunUntil(() => game.Screen().Contains("UI/GameplayWindow/LocalMana/Label \"5\"") && game.Screen().Contains("UI/GameplayWindow/DoneButton [button] \"End turn\""), 30f), game.Screen());
			}
		}

		[Fact]
		public void ADisconnectShowsTheReconnectPopupAndReconnectWorksAfterAServerRestart()
		{
			using (GameHarness game = new GameHarness())
			{
				Assert.True(game.RunUntilScreenShows("MainMenuWindow"), game.Screen());
				string environment = GameHarness.Service<IPangaeaClient>().Settings.CurrentEnvironment.ToUpper();
				// The version label reads v, then digits and dots, a colon, and the current
				// environment in upper case.
				Assert.Matches("VersionLabel \"v[0-9.]+: " + environment + "\"", game.Screen());
				Assert.True(game.RunUntilScreenShows("NetworkStatusWindow/Connected"), game.Screen());

				game.StopServer();
				// Losing the server brings up the lost-connection popup and switches the status
				// window to Disconnected.
				Assert.True(game.RunUntilScreenShows("The connection to the game server was lost."), game.Screen());
				Assert.Contains("NetworkStatusWindow/Disconnected", game.Screen());

				game.RestartServer();
				// The popup's first button reconnects.
				game.Tap("NetworkStatus/InfoPopup/InfoPopup(Clone)/Button1/TextButton(Clone)");
				Assert.True(game.RunUntil(() => GameHarness.Service<GamePrimusClient>().IsConnected), game.Screen());
				Assert.True(game.RunUntil(() => !game.Screen().Contains("UI/NetworkStatus")), game.Screen());
				// The status window counts the one disconnection.
				Assert.True(game.RunUntilScreenShows("NetworkStatusWindow/DisconnectionCount \"1\""), game.Screen());
			}
		}

		[Fact]
		public void TheServersMaintenanceErrorShowsTheMaintenancePopup()
		{
			// Maintenance starts 8 seconds after the test does, so at startup it is still ahead
			// and shows as planned.
			DateTimeOffset start = DateTimeOffset.UtcNow.AddSeconds(8);
			// The second lambda edits the server config: maintenance is a pair of Unix-millisecond
			// strings, a start and an end one hour apart.
			using (GameHarness game = new GameHarness(null, config => config["maintenance"] = new JArray(
				start.ToUnixTimeMilliseconds().ToString(), start.AddHours(1).ToUnixTimeMilliseconds().ToString())))
			{
				Assert.True(game.RunUntilScreenShows("Maintenance is planned"), game.Screen());
				game.Tap("Splash/InfoPopup/InfoPopup(Clone)/Button1/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows("MainMenuWindow"), game.Screen());

				// After the planned-maintenance popup is dismissed, the maintenance window itself
				// has to appear within 20f, once the start time has passed.
				Assert.True(game.RunUntilScreenShows("MAINTENANCE MODE", 20f), game.Screen());
				Assert.Contains("The game is being updated.", game.Screen());
			}
		}
	}
}
