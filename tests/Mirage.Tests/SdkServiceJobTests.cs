/*
 * Drives the game through GameHarness and checks the services' side effects by the Unity log lines
 * they write, which OnLog gathers into one list from construction until Dispose. Each test runs
 * frames with RunUntil or RunUntilScreenShows, taps or drags on paths taken from the text dump
 * that Screen returns, and then asserts on logged events, PlayerPrefs, the player file or the
 * dump. Logged and ButtonPath search the log and the dump by prefix and substring, so the
 * assertions depend on the exact log text and on the " [button]" marker in the dump. The list is
 * read and written only under its lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kongregate;
using Newtonsoft.Json.Linq;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.GameActivities;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Mirage.Tests
{
	// The services' jobs as the start runs them (the scenes' objects, the stand-in server and the SDK stand-ins).
	public class SdkServiceJobTests : IDisposable
	{
		/// <summary>
		/// Path prefix of the cloned info popup in the dump. Adding "Button1/TextButton(Clone)"
		/// gives the popup's first button, which the tests tap to accept an ad offer or to confirm
		/// a concede.
		/// </summary>
		private const string Popup = "UI/InfoPopupWindow/InfoPopup/InfoPopup(Clone)/";

		/// <summary>
		/// Every message logged since construction, in order. OnLog adds to it, Logged reads it,
		/// and one test clears it so that it checks only the lines logged after that point.
		/// </summary>
		private readonly List<string> log = new List<string>();

		/// <summary>
		/// The handler is subscribed before any harness is built, so the lines logged while the
		/// game starts are caught. Because xUnit creates a new instance for each test, each test
		/// gets its own list.
		/// </summary>
		public SdkServiceJobTests()
		{
			Debug.OnLogEvent += OnLog;
		}

		/// <summary>
		/// Removes the handler so that later tests' messages don't reach this instance's list. Each
		/// test disposes its own harness.
		/// </summary>
		public void Dispose()
		{
			Debug.OnLogEvent -= OnLog;
		}

		/// <summary>
		/// Keeps only the message and drops the stack trace and log type, so Logged can't tell a
		/// warning from an error.
		/// </summary>
		private void OnLog(string message, string stackTrace, LogType type)
		{
			lock (log)
			{
				log.Add(message);
			}
		}

		// The path of the first button shown under the path, or null.
		private static string ButtonPath(string screen, string under)
		{
			// Each dump line is a path followed by markers and text, for example UI/X/Y [button]
			// "Go". The first line that starts with the given prefix and carries the button marker
			// is chosen, and with the prefix UI/X/ that line gives UI/X/Y.
			string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith(under) && l.Contains(" [button]"));
			// When no line matches, the null is kept rather than thrown on, so callers can poll
			// inside RunUntil until a path appears.
			return line?.Substring(0, line.IndexOf(" [button]"));
		}

		private bool Logged(string start, string part = "")
		{
			lock (log)
			{
				// True once any recorded message starts with start and also contains part. The
				// lock stops the scan from running while OnLog is adding to the list.
				return log.Any(line => line.StartsWith(start) && line.Contains(part));
			}
		}

		[Fact]
		public void TheGameSceneReportsItsStartLatencyAndNavigationAndAPromoAwardOpensItsInstallPage()
		{
			using (GameHarness game = new GameHarness())
			{
				// RunUntil keeps running frames until the predicate holds. The startup
				// loading_ends event must carry Startup as its loading type, and the assertion
				// message names the event that never came.
				Assert.True(game.RunUntil(() => Logged("Kongregate analytics: loading_ends", "\"loading_type\":\"Startup\"")), "no loading_ends event");
				// Checked at once with no further frames, so the game_initialized event must
				// already be logged by the time loading_ends is.
				Assert.True(Logged("Kongregate analytics: swrve.game_initialized"));
				// Only the presence of a latency field is checked, not its value.
				Assert.True(game.RunUntil(() => Logged("Unity analytics: latency", "\"latency\":")), "no latency event");

				// On failure the current dump becomes the assertion message, showing what was on
				// screen.
				Assert.True(game.RunUntilScreenShows("UI/MainMenuWindow/DeckSelectButton"), game.Screen());
				game.Tap("UI/MainMenuWindow/DeckSelectButton");
				// The navigation event must name the deck window, a null sub element and the main
				// menu as its origin, and it must be logged within the limit of 3f passed to
				// RunUntil.
				Assert.True(game.RunUntil(() => Logged("Kongregate analytics: nav_actions", "\"nav_element_name\":\"Deck Window\",\"sub_nav_element_name\":null,\"origin\":\"Main Menu\""), 3f), "no navigation event");

				// The panel message goes straight into KongregateManager without running any
				// frames. The next line therefore requires the award's installUrl to be opened by
				// the time the call returns.
				KongregateManager.SendPanelMessage("KONG_API_EVENT_PROMO_AWARD", "{\"promoId\":\"promo-1\",\"currency\":\"soft\",\"amount\":10,\"installUrl\":\"https://promo.example/install\"}");
				Assert.Equal("https://promo.example/install", Application.lastOpenedUrl);
			}
		}

		[Fact]
		public void TheSceneAchievementsTakeTheirProgressFromTheCampaignAndReportItToGooglePlayGames_TheButtonsShowThemAndTheLeaderboard()
		{
			using (GameHarness game = new GameHarness())
			{
				// Progress of 100 for the first chapter means the campaign data the game loads
				// already counts that chapter as finished.
				Assert.True(game.RunUntil(() => Logged("Social platform: report progress 100 of finish_chapter_1")), "no progress reported");

				MirageGameActivitiesService service = GameHarness.Service<MirageGameActivitiesService>();
				// The activities service must have picked the Android provider.
				Assert.IsType<AndroidGameActivitiesProvider>(service.Provider);
				// percentCompleted is a fraction: 1.0 for both campaign achievements and 0.0 for
				// the rank achievement.
				Assert.Equal(1.0, service.GetComponentInChildren<FinishCampaignGroupAchievement>().Data.percentCompleted);
				Assert.Equal(1.0, service.GetComponentInChildren<FinishCampaignAchievement>().Data.percentCompleted);
				Assert.Equal(0.0, service.GetComponentInChildren<ReachRankAchievement>().Data.percentCompleted);
				// The achievement's state is also saved to PlayerPrefs under "Achievement_" plus
				// its id. The check is a plain substring match, so the JSON's spacing has to match
				// exactly.
				Assert.Contains("\"internalPercentCompleted\": 1.0", PlayerPrefs.GetString("Achievement_finish_chapter_1"));

				Assert.True(game.RunUntilScreenShows("UI/MainMenuWindow/AchievementsButton"), game.Screen());
				game.Tap("UI/MainMenuWindow/AchievementsButton");
				// The show achievements line lists each achievement with its percentage. Both the
				// finished chapter and the untouched rank achievement must be in it.
				Assert.True(Logged("Google Play Games: show achievements: ", "finish_chapter_1 100%"));
				Assert.True(Logged("Google Play Games: show achievements: ", "reach_rank_5 0%"));
				game.Tap("UI/MainMenuWindow/LeaderboardButton");
				Assert.True(Logged("Google Play Games: show leaderboard"));
				// Clearing the log means the next check can only pass on a line logged by the
				// options window's button, not on the one from the main menu.
				lock (log)
				{
					log.Clear();
				}
				// The options window is reached through the settings button, and its achievements
				// button must open the same list.
				game.Tap("UI/MainMenuWindow/SettingsButton");
				game.Tap("UI/OptionsWindow/Content/AchievementsButton");
				Assert.True(Logged("Google Play Games: show achievements: ", "finish_tutorial 100%"));
			}
		}

		[Fact]
		public void AQuestIsCancelledAfterARewardedAd()
		{
			using (GameHarness game = new GameHarness())
			{
				Assert.True(game.RunUntilScreenShows("UI/MainMenuWindow/QuestsButton"), game.Screen());
				game.Tap("UI/MainMenuWindow/QuestsButton");
				Assert.True(game.RunUntilScreenShows("QuestWindow", 3f), game.Screen());
				// Cancelling the first active quest should bring up the prompt to replace it by
				// watching an ad.
				game.Tap("UI/QuestWindow/Quests/Quest/Active/CancelButton");
				Assert.True(game.RunUntilScreenShows("Watch an ad to replace this quest?", 3f), game.Screen());
				// A second popup is asked for while the ad prompt is still open. One second later
				// its text must not be shown, and the last check of the test expects it once the
				// prompt is gone, so popups wait their turn.
				InfoPopupWindow.ShowMessage("Quests", "A popup asked for meanwhile waits");
				// A predicate that never holds just runs frames for the 1f limit.
				game.RunUntil(() => false, 1f);
				Assert.DoesNotContain("waits", game.Screen());
				game.Tap("UI/InfoPopupWindow/InfoPopup/InfoPopup(Clone)/Button1/TextButton(Clone)");
				// The rewarded video must be logged with the quest-reroll placement, and the
				// ad_start event must name the quest window as its context.
				Assert.True(game.RunUntil(() => Logged("[AdNetwork] showing rewarded video for quest-reroll"), 3f), "no ad shown");
				Assert.True(Logged("Kongregate analytics: ad_start", "\"context_of_offer\":\"Quest Window\""));
				// Waits up to 10f for the quest titled Victory streak to leave the dump, which
				// marks the reroll as done.
				Assert.True(game.RunUntil(() => !game.Screen().Contains("\"Victory streak\""), 10f), game.Screen());
				Assert.True(Logged("Kongregate analytics: ad_end"));
				// After the reroll the first quest slot shows Champion and the second, Quest#2,
				// shows Card player.
				Assert.Contains("UI/QuestWindow/Quests/Quest/Active/Title \"Champion\"", game.Screen());
				Assert.Contains("UI/QuestWindow/Quests/Quest#2/Active/Title \"Card player\"", game.Screen());
				Assert.True(game.RunUntilScreenShows("A popup asked for meanwhile waits"), game.Screen());
			}
		}

		[Fact]
		public void TheGoldOfAMatchIsUpgradedAfterARewardedAd()
		{
			using (GameHarness game = new GameHarness())
			{
				// Expected main-menu gold: the soft amount in the player file, plus 5 from the
				// defeat reward, plus 5 more when the ad doubles it. For example, 100 in the file
				// should show as 110.
				int gold = (int)JObject.Parse(File.ReadAllText(game.Server.PlayerFile))["resources"]["soft"] + 5 + 5;
				game.StartCasualMatch();
				// Concedes through the gameplay window and then confirms with the popup's first
				// button.
				game.Tap("UI/GameplayWindow/ConcedeButton/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows(Popup + "Button1/TextButton(Clone)"), game.Screen());
				game.Tap(Popup + "Button1/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Defeat/Animation/DefeatAnimation(Clone)/Title \"Defeat\""), game.Screen());
				// Lets the defeat animation run for 1.5f before Continue is tapped.
				game.RunUntil(() => false, 1.5f);
				game.Tap("UI/RewardDisplayWindow/Continue");
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Gold/Amount \"5\""), game.Screen());
				// The upgrade button is polled for up to 1f. Its full path is read from the dump
				// rather than written out, because only the prefix under UpgradeButton is fixed.
				Assert.True(game.RunUntil(() => ButtonPath(game.Screen(), "UI/RewardDisplayWindow/UpgradeButton/") != null, 1f), game.Screen());

				game.Tap(ButtonPath(game.Screen(), "UI/RewardDisplayWindow/UpgradeButton/"));
				Assert.True(game.RunUntilScreenShows("Watch an ad to double your gold?", 3f), game.Screen());
				game.Tap(Popup + "Button1/TextButton(Clone)");
				Assert.True(game.RunUntil(() => Logged("[AdNetwork] showing rewarded video for coin-bonus-reward"), 3f), "no ad shown");
				// The gold doubles from 5 to 10 after the coin-bonus-reward video.
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Gold/Amount \"10\"", 10f), game.Screen());
				// The upgrade can be used once, so the button must be gone from the dump
				// afterwards.
				Assert.DoesNotContain("UI/RewardDisplayWindow/UpgradeButton", game.Screen());

				game.Tap("UI/RewardDisplayWindow/Continue");
				// Gold on the main menu must equal the total worked out before the match started.
				Assert.True(game.RunUntilScreenShows("UI/MainMenuWindow/Gold/Amount \"" + gold + "\""), game.Screen());
			}
		}

		[Fact]
		public void ThePackOfAWonMatchIsUpgradedAfterARewardedAd()
		{
			// The harness's playResults setting: a result list that sets the strength of a tile
			// object to 10. With it, the single card the test plays is followed by the victory
			// screen.
			string strength = "[{\"type\":\"TileObjectStrengthChangedResult\",\"values\":{\"tileObjectId\":\"$unit\",\"strength\":10}}]";
			// The lambda edits the harness settings before the game starts.
			using (GameHarness game = new GameHarness(settings => settings["playResults"] = JArray.Parse(strength)))
			{
				// Counts each card in the player file as its exp plus one, then adds 3 and another
				// 3 that the won pack and its upgrade must bring. For example, cards at exp 0 and
				// 2 give 1 + 3 + 6 = 10.
				int copies = JObject.Parse(File.ReadAllText(game.Server.PlayerFile))["cards"].Sum(card => (int)card["exp"] + 1) + 3 + 3;
				game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				// Chooses the first empty tile whose y coordinate is 0.
				Tile front = Enumerable.Range(0, gameService.GameBoard.Count).Select(i => gameService.GameBoard[i]).First(t => t.TileObject == null && t.Coordinates.y == 0);
				// Chooses a card under HandAnchor that costs 1 mana and needs a target, so
				// dragging it onto an empty tile is a valid play.
				CardVisuals unit = UnityEngine.Object.FindObjectsOfType<CardVisuals>().First(v => v.transform.parent?.name == "HandAnchor" && ((Card)v.Item).ManaCost == 1 && ((Card)v.Item).NeedsTarget());
				// Drags from the card's scene path to the tile visuals' path, playing the card
				// through the input path a player uses instead of calling PlayCard.
				game.Drag(GameHarness.PathOf(unit.transform), GameHarness.PathOf(GameHarness.Service<VisualsManager>().GetTileVisuals(front).transform));
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Victory/Animation/VictoryAnimation(Clone)/Title \"Victory\""), game.Screen());
				// Before each tap on Continue it waits up to 1f for an upgrade button. It stops as
				// soon as one appears, or after 20 tries.
				for (int i = 0; i < 20 && !game.RunUntil(() => ButtonPath(game.Screen(), "UI/RewardDisplayWindow/UpgradeButton/") != null, 1f); i++)
				{
					game.Tap("UI/RewardDisplayWindow/Continue");
				}

				game.Tap(ButtonPath(game.Screen(), "UI/RewardDisplayWindow/UpgradeButton/"));
				Assert.True(game.RunUntilScreenShows("Watch an ad to upgrade your pack?", 3f), game.Screen());
				game.Tap(Popup + "Button1/TextButton(Clone)");
				// The placement logged here is pack-bonus-reward, and ad_end marks the reward as
				// granted.
				Assert.True(game.RunUntil(() => Logged("[AdNetwork] showing rewarded video for pack-bonus-reward"), 3f), "no ad shown");
				Assert.True(game.RunUntil(() => Logged("Kongregate analytics: ad_end"), 10f), "no ad reward");
				int shown = 0;
				// Steps through the reward screens, at most 20 times, until the gold amount shows
				// 30. Screens that show a pack card holder are counted, and at least 3 are
				// required.
				for (int i = 0; i < 20 && !game.RunUntil(() => game.Screen().Contains("UI/RewardDisplayWindow/Gold/Amount \"30\""), 1.5f); i++)
				{
					shown += game.Screen().Contains("UI/RewardDisplayWindow/Pack/PackCardHolder") ? 1 : 0;
					game.Tap("UI/RewardDisplayWindow/Continue");
				}
				Assert.True(shown >= 3, game.Screen());
				// Even after the reward screens, the dump still lists a button under
				// UpgradeButton.
				Assert.NotNull(ButtonPath(game.Screen(), "UI/RewardDisplayWindow/UpgradeButton/"));

				// The restart rebuilds the collection at start, so the count below checks what was
				// saved and not the in-memory state from before.
				game.RestartGame();
				Assert.True(game.RunUntilScreenShows("UI/MainMenuWindow/Deck/DeckButton(Clone)", 30f), game.Screen());
				// Same exp plus one sum as before the match, now expected to include the 6 added
				// cards.
				Assert.Equal(copies, GameHarness.Service<ICardCollectionManager>().GetAllCards().Sum(card => card.CurrentExperience + 1));
			}
		}

		[Fact]
		public void ATweakSavedInTheTweakPanelIsReadBackAfterARestart()
		{
			// A new temporary directory, made unique by a GUID, serves as the device's persistent
			// data path. It carries the saved tweak from the first harness to the second, and no
			// other run's file can be read.
			string device = Path.Combine(Path.GetTempPath(), "mirage-tweaks-" + Guid.NewGuid().ToString("N"));
			try
			{
				using (GameHarness game = new GameHarness())
				{
					// Set once the harness is built and before any frame runs. The second harness
					// sets the same path.
					Application.persistentDataPath = device;
					// FindObjectsOfTypeAll and GetComponentInChildren(true) also reach inactive
					// objects, so the splash's environment dropdown is found even while hidden. Up
					// to 5f is allowed for it to get options.
					Assert.True(game.RunUntil(() => Resources.FindObjectsOfTypeAll<EnvironmentSelect>().Any(select => select.GetComponentInChildren<Dropdown>(true).options.Count > 0), 5f), "the splash lists no environments");
					Assert.True(game.RunUntilScreenShows("DebugCanvas/TweakButton"), "no tweak button");
					// The version label is listed before the tweak is changed and gone after it is
					// saved and the panel closed, so toggling the first bool tweak hides it.
					Assert.Contains("DebugCanvas/VersionLabel", game.Screen());
					game.Tap("DebugCanvas/TweakButton");
					game.Tap("BoolValuePrototype(Clone)");
					game.Tap("DebugCanvas/TweakPanel/SaveButton");
					game.Tap("DebugCanvas/TweakPanel/CloseButton");
					Assert.DoesNotContain("DebugCanvas/VersionLabel", game.Screen());
				}

				using (GameHarness game = new GameHarness())
				{
					Application.persistentDataPath = device;
					// After the restart the label is shown again until the saved tweaks are
					// loaded. Its disappearance proves the save was read back from the directory.
					Assert.True(game.RunUntilScreenShows("DebugCanvas/TweakButton"), "no tweak button after the restart");
					Assert.Contains("DebugCanvas/VersionLabel", game.Screen());
					game.Tap("DebugCanvas/TweakButton");
					game.Tap("DebugCanvas/TweakPanel/LoadButton");
					game.Tap("DebugCanvas/TweakPanel/CloseButton");
					Assert.DoesNotContain("DebugCanvas/VersionLabel", game.Screen());
				}
			}
			finally
			{
				// Runs even when an assertion fails, and deletes the directory with all its
				// contents.
				if (Directory.Exists(device))
				{
					Directory.Delete(device, true);
				}
			}
		}
	}
}
