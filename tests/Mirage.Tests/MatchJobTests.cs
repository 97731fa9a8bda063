/*
 * Plays casual matches end to end through GameHarness. Each test boots the game against a new
 * server process, drives the UI with taps and drags on device paths, and checks both the game
 * service's model and the screen dump. The screen dump is matched by substring: each line holds a
 * path and may add a "[button]" marker and quoted text. HandCards finds the card visuals under
 * HandAnchor, and PlayOnAnEmptyTile picks a target tile for them. Every harness sits in a using
 * block, so the server and the data folders go away even when an assertion fails.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.Graphics;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	// A casual match against the stand-in server's CPU, driven through the gameplay window.
	public class MatchJobTests
	{
		/// <summary>
		/// These path prefixes serve both as tap targets and as substrings searched for in the
		/// screen dump.
		/// </summary>
		private const string Gameplay = "UI/GameplayWindow/";
		private const string Popup = "UI/InfoPopupWindow/InfoPopup/InfoPopup(Clone)/";
		private const string Menu = "UI/IngameMenuWindow/";
		private const string Hand = Gameplay + "PlayerCards/Hand/HandAnchor/";

		[Fact]
		public void AMatchStartsWithTheBoardTheHandAndTheBases()
		{
			using (GameHarness game = new GameHarness())
			{
				string screen = game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				Assert.NotNull(gameService.MatchState);
				// A 4 by 5 board gives 20 tiles, which matches the 20 TileVisuals counted below.
				Assert.Equal(4, gameService.GameBoard.Width);
				Assert.Equal(5, gameService.GameBoard.Height);
				Assert.Equal(20, gameService.GameBoard.Count);
				Assert.Equal(gameService.LocalPlayer, gameService.ActivePlayer);
				Assert.Equal(4, gameService.LocalPlayer.Hand.Count);
				// Only lines that start under a hand card and contain "/Name " are counted, so
				// each card is counted once.
				Assert.Equal(4, screen.Split('\n').Count(l => l.StartsWith(Hand + "CardVisuals(Clone)") && l.Contains("/Name ")));
				// At the start, every card's art image in the hand has the plain white colour.
				Assert.All(HandCards(), v => Assert.Equal(Color.white, v.transform.Find("Art").GetComponent<UnityEngine.UI.Image>().color));
				Assert.Contains(Gameplay + "LocalMana/Label \"3\"", screen);
				Assert.Contains("Board/LocalBase/Offset/Label \"10\"", screen);
				Assert.Contains("Board/RemoteBase/Offset/Label \"10\"", screen);
				Assert.Equal(20, Object.FindObjectsOfType<TileVisuals>().Length);
				// The base may be on either of the first two tiles, so either of them having one
				// is enough.
				Assert.NotNull(gameService.GameBoard[0].Base ?? gameService.GameBoard[1].Base);
			}
		}

		[Fact]
		public void EndingTheTurnPassesItToTheOpponentAndBack_TheInGameMenuConcedesTheGame()
		{
			using (GameHarness game = new GameHarness())
			{
				game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				bool turnEnded = false;
				// The handler is attached before the tap so that the end-turn event cannot be
				// missed.
				gameService.OnLocalPlayerEndTurnEvent += () => turnEnded = true;
				game.Tap(Gameplay + "DoneButton");
				// MaxMana going from 3 to 4 shows that the opponent has played its turn and the
				// turn has come back.
				Assert.True(game.RunUntil(() => turnEnded && gameService.LocalPlayer.MaxMana == 4), game.Screen());
				Assert.True(game.RunUntilScreenShows(Gameplay + "DoneButton [button] \"End turn\""), game.Screen());
				Assert.Equal(gameService.LocalPlayer, gameService.ActivePlayer);
				Assert.Contains(Gameplay + "LocalMana/Label \"4\"", game.Screen());

				game.Tap(Gameplay + "ConcedeButton/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"Do you want to concede this match?\""), game.Screen());
				// Closing the popup instead of confirming it leaves the match running for the menu
				// checks below.
				game.Tap(Popup + "Window/PopupWindow(Clone)/CloseButton");

				// The in-game menu: Cancel closes it, Concede ends the match.
				game.Tap(Gameplay + "MenuButton");
				Assert.True(game.RunUntilScreenShows(Menu + "CancelButton/TextButton(Clone) [button] \"Cancel\""), game.Screen());
				game.Tap(Menu + "CancelButton/TextButton(Clone)");
				// Both the menu and the popup prefixes must disappear before Cancel counts as
				// having closed everything.
				Assert.True(game.RunUntil(() => !game.Screen().Contains(Menu) && !game.Screen().Contains(Popup)), game.Screen());
				Assert.Contains(Gameplay + "DoneButton [button] \"End turn\"", game.Screen());
				game.Tap(Gameplay + "MenuButton");
				Assert.True(game.RunUntilScreenShows(Menu + "ConcedeButton/TextButton(Clone) [button] \"Concede\""), game.Screen());
				bool ended = false;
				// Conceding should end the match with the remote player as the winner, so ended is
				// set only if that is the winner.
				gameService.GameResultQueue.AddResultListener<GameEnded>(r => ended = r.WinningPlayer == gameService.RemotePlayer);
				game.Tap(Menu + "ConcedeButton/TextButton(Clone)");
				Assert.True(game.RunUntil(() => ended), game.Screen());
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Defeat/Animation/DefeatAnimation(Clone)/Title \"Defeat\""), game.Screen());
				Assert.True(game.RunUntil(() => !game.Screen().Contains(Gameplay)), game.Screen());
			}
		}

		[Fact]
		public void AtTheEndOfTheMatchTheRewardsShowAndTheMenuComesBack()
		{
			using (GameHarness game = new GameHarness())
			{
				game.StartCasualMatch();
				// The gold is read from the server's player file before the defeat, and the reward
				// is expected to add 5. For example, 100 in the file means the menu must later
				// show "105".
				int gold = (int)JObject.Parse(File.ReadAllText(game.Server.PlayerFile))["resources"]["soft"] + 5;
				bool terminated = false;
				GameHarness.Service<IGameService>().OnGameTerminatedEvent += () => terminated = true;
				Concede(game);
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Defeat/Animation/DefeatAnimation(Clone)/Title \"Defeat\""), game.Screen());
				// The condition never holds, so this just runs frames for 1.5 seconds before
				// Continue is tapped.
				game.RunUntil(() => false, 1.5f);
				game.Tap("UI/RewardDisplayWindow/Continue");
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Gold/Amount \"5\""), game.Screen());
				game.RunUntil(() => false, 1.5f);
				game.Tap("UI/RewardDisplayWindow/Continue");
				Assert.True(game.RunUntilScreenShows("UI/MainMenuWindow/Deck/DeckButton(Clone)"), game.Screen());
				Assert.True(terminated);
				Assert.DoesNotContain(Gameplay, game.Screen());
				Assert.DoesNotContain("UI/RewardDisplayWindow/", game.Screen());
				Assert.Contains("UI/MainMenuWindow/Gold/Amount \"" + gold + "\"", game.Screen());
			}
		}

		[Fact]
		public void ACardDroppedOnATileSpawnsItsUnit_OnATakenTileOrCostingTooMuchItReturnsToTheHand()
		{
			using (GameHarness game = new GameHarness())
			{
				game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				// A one-mana card that needs a target: playing it should take mana from 3 to 2 and
				// spawn a unit owned by the local player.
				CardVisuals visuals = HandCards().First(v => ((Card)v.Item).ManaCost == 1 && ((Card)v.Item).NeedsTarget());
				Tile tile = PlayOnAnEmptyTile(game, visuals);
				Assert.True(game.RunUntil(() => tile.Unit != null && gameService.LocalPlayer.CurrentMana == 2), game.Screen());
				Assert.Equal(gameService.LocalPlayer, tile.Unit.Controller);
				Assert.True(game.RunUntil(() => !HandCards().Contains(visuals) && GameHarness.Service<VisualsManager>().GetUnitVisuals(tile.Unit).gameObject.activeInHierarchy), game.Screen());
				Assert.True(game.RunUntilScreenShows(Gameplay + "LocalMana/Label \"2\""), game.Screen());

				// A card dropped on the unit's tile or on the enemy base's tile goes back to the hand; the next drag plays it.
				Assert.True(game.RunUntilScreenShows(Gameplay + "DoneButton [button] \"End turn\""), game.Screen());
				CardVisuals again = HandCards().First(v => ((Card)v.Item).ManaCost == 1 && ((Card)v.Item).NeedsTarget());
				Card card = (Card)again.Item;
				// The enemy base tile is the tile whose base has a controller other than the local
				// player.
				Tile enemyBase = Enumerable.Range(0, gameService.GameBoard.Count).Select(i => gameService.GameBoard[i]).First(t => t.Base != null && t.Base.Controller != gameService.LocalPlayer);
				foreach (Tile taken in new[] { tile, enemyBase })
				{
					game.Drag(GameHarness.PathOf(again.transform), GameHarness.PathOf(GameHarness.Service<VisualsManager>().GetTileVisuals(taken).transform));
					// After each refused drop, the same visuals return to the hand within three
					// seconds, and the card and the mana of 2 stay unchanged.
					Assert.True(game.RunUntil(() => HandCards().Contains(again), 3f), game.Screen());
					Assert.Contains(card, gameService.LocalPlayer.Hand);
					Assert.Equal(2, gameService.LocalPlayer.CurrentMana);
				}
				Tile secondTile = PlayOnAnEmptyTile(game, again);
				// The second play spends the last but one mana (2 to 1), fills the new tile and
				// removes the card from the hand visuals.
				Assert.True(game.RunUntil(() => secondTile.TileObject != null && gameService.LocalPlayer.CurrentMana == 1 && HandCards().All(v => v.Item != card)), game.Screen());
				Assert.DoesNotContain(card, gameService.LocalPlayer.Hand);

				// A card costing more than the mana left is refused and goes back to the hand.
				Assert.True(game.RunUntilScreenShows(Gameplay + "DoneButton [button] \"End turn\""), game.Screen());
				// With 1 mana left, any card costing more than 1 should be refused.
				CardVisuals costly = HandCards().First(v => ((Card)v.Item).ManaCost > 1);
				int handCount = HandCards().Length;
				Tile refused = PlayOnAnEmptyTile(game, costly);
				// An unchanged hand size shows that nothing was spent or drawn in the refusal.
				Assert.True(game.RunUntil(() => HandCards().Contains(costly) && HandCards().Length == handCount, 3f), game.Screen());
				Assert.Contains((Card)costly.Item, gameService.LocalPlayer.Hand);
				Assert.Null(refused.TileObject);
				Assert.Equal(1, gameService.LocalPlayer.CurrentMana);
			}
		}

		[Fact]
		public void TappingAUnitOnTheBoardShowsItsCardUntilTappedAway()
		{
			using (GameHarness game = new GameHarness())
			{
				game.StartCasualMatch();
				Tile tile = PlayOnAnEmptyTile(game, HandCards().First(v => ((Card)v.Item).ManaCost == 1 && ((Card)v.Item).NeedsTarget()));
				Assert.True(game.RunUntil(() => tile.Unit != null), game.Screen());
				UnitVisuals unitVisuals = GameHarness.Service<VisualsManager>().GetUnitVisuals(tile.Unit);
				Assert.True(game.RunUntil(() => unitVisuals.GetComponentsInChildren<Pawn>().Length > 0), game.Screen());

				// Tapping the Pawn under the unit's visuals opens the detailed card popup. The
				// Pawn is waited for above because it may appear a few frames after the unit does.
				game.Tap(GameHarness.PathOf(unitVisuals.GetComponentInChildren<Pawn>().transform));
				const string Card = "UI/DetailedCardPopupWindow/CardRoot/CardVisuals(Clone)/";
				// The popup's Power must show the unit's current strength, and its Cost must show
				// the card's cost of 1.
				Assert.True(game.RunUntilScreenShows(Card + "Power \"" + tile.Unit.Strength + "\""), game.Screen());
				Assert.Contains(Card + "Cost \"1\"", game.Screen());
				game.Tap("UI/DetailedCardPopupWindow/Background");
				Assert.True(game.RunUntil(() => !game.Screen().Contains("UI/DetailedCardPopupWindow/")), game.Screen());
			}
		}

		// Drags the card from the hand onto the first empty tile of the second row with the device's drag, as a player types it.
		private static Tile PlayOnAnEmptyTile(GameHarness game, CardVisuals visuals)
		{
			IGameService gameService = GameHarness.Service<IGameService>();
			// Picks the first empty tile in row y == 1. First throws if that row has no empty tile
			// left.
			Tile tile = Enumerable.Range(0, gameService.GameBoard.Count).Select(i => gameService.GameBoard[i]).First(t => t.TileObject == null && t.Coordinates.y == 1);
			game.Drag(GameHarness.PathOf(visuals.transform), GameHarness.PathOf(GameHarness.Service<VisualsManager>().GetTileVisuals(tile).transform));
			return tile;
		}

		[Fact]
		public void AfterARestartTheMatchInProgressCanBeContinuedOrConceded()
		{
			using (GameHarness game = new GameHarness())
			{
				game.StartCasualMatch();
				// Both the game and the server restart, and the server keeps its state folder, so
				// the client finds the unfinished match and offers to continue it.
				game.RestartGame(restartServer: true);
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"You have a match in progress. Continue it?\"", 30f), game.Screen());
				game.Tap(ButtonPath(game.Screen(), "Continue"));
				// Continuing must bring back the same turn state: 3 mana, 4 cards in hand and the
				// local player active.
				Assert.True(game.RunUntil(() => game.Screen().Contains(Gameplay + "LocalMana/Label \"3\"") && HandCards().Length == 4, 30f), game.Screen());
				Assert.Equal(GameHarness.Service<IGameService>().LocalPlayer, GameHarness.Service<IGameService>().ActivePlayer);

				game.RestartGame(restartServer: true);
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"You have a match in progress. Continue it?\"", 30f), game.Screen());
				game.Tap(ButtonPath(game.Screen(), "Concede"));
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Defeat/Animation/DefeatAnimation(Clone)/Title \"Defeat\""), game.Screen());
			}
		}

		private static string ButtonPath(string screen, string text)
		{
			// Takes the first popup line whose button has the given text and keeps the path before
			// " [button]". For example, a line "P/Ok [button] \"Continue\"" gives "P/Ok".
			string line = screen.Split('\n').First(l => l.StartsWith(Popup) && l.Contains("[button] \"" + text + "\""));
			return line.Substring(0, line.IndexOf(" [button]"));
		}

		[Fact]
		public void TheServersResultsChangeTheUnitsStrengthAndFreezeIt()
		{
			// The server's settings are given these play results. The test expects them to set the
			// unit that was just spawned to strength 7 and then freeze it.
			string results = "[{\"type\":\"TileObjectStrengthChangedResult\",\"values\":{\"tileObjectId\":\"$unit\",\"strength\":7}},{\"type\":\"TileObjectFrozeResult\",\"values\":{\"tileObjectId\":\"$unit\"}}]";
			using (GameHarness game = new GameHarness(settings => settings["playResults"] = JArray.Parse(results)))
			{
				game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				CardVisuals visuals = HandCards().First(v => ((Card)v.Item).ManaCost == 1 && ((Card)v.Item).NeedsTarget());
				Tile tile = PlayOnAnEmptyTile(game, visuals);

				Assert.True(game.RunUntil(() => tile.Unit != null && tile.Unit.Strength == 7), game.Screen());
				Assert.True(game.RunUntil(() => tile.Unit.HasStatusEffect(StatusEffect.Frozen)), game.Screen());
				UnitVisuals unitVisuals = GameHarness.Service<VisualsManager>().GetUnitVisuals(tile.Unit);
				// The unit's text meshes must show "7". If they do not, the failure message lists
				// every text they show.
				Assert.True(game.RunUntil(() => unitVisuals.GetComponentsInChildren<TextMesh>().Any(t => t.text == "7")), string.Join(",", unitVisuals.GetComponentsInChildren<TextMesh>().Select(t => t.text)));
			}
		}

		[Fact]
		public void ACardDroppedInTheBinIsRecycledAndANewOneDrawn()
		{
			using (GameHarness game = new GameHarness())
			{
				game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				bool recycledShown = false;
				Card drawn = null;
				gameService.GameResultQueue.AddResultListener<CardRecycled>(r => recycledShown = true);
				gameService.GameResultQueue.AddResultListener<CardDrawn>(r => drawn = r.Card);
				CardVisuals visuals = HandCards().First();
				Card card = (Card)visuals.Item;

				// The bin is a fixed UI object, so its path is written out here and not computed
				// with PathOf.
				game.Drag(GameHarness.PathOf(visuals.transform), Gameplay + "PlayerCards/Bin/BinDropbox");

				// The hand count stays at 4 because one card is recycled and one is drawn, and the
				// recycled card must be gone from the hand.
				Assert.True(game.RunUntil(() => recycledShown && !gameService.LocalPlayer.Hand.Contains(card) && gameService.LocalPlayer.Hand.Count == 4), game.Screen());
				Assert.True(game.RunUntil(() => HandCards().Count() == 4 && HandCards().All(v => v.Item != card) && HandCards().Any(v => v.Item == drawn)), game.Screen());
				// After this one recycle, the options report that no recycle is left.
				Assert.False(gameService.Options.HasRecycleOptions);
			}
		}

		private static CardVisuals[] HandCards()
		{
			// FindObjectsOfType returns only active objects, and the parent name limits the result
			// to cards in the hand.
			return Object.FindObjectsOfType<CardVisuals>().Where(v => v.transform.parent != null && v.transform.parent.name == "HandAnchor").ToArray();
		}

		private static void Concede(GameHarness game)
		{
			game.Tap(Gameplay + "ConcedeButton/TextButton(Clone)");
			// Button1 of the concede popup confirms the concede; the tests that call this then
			// expect the defeat screen.
			Assert.True(game.RunUntilScreenShows(Popup + "Button1/TextButton(Clone)"), game.Screen());
			game.Tap(Popup + "Button1/TextButton(Clone)");
		}
	}
}
