/*
 * Drives the game's real windows through a GameHarness, one fresh harness per test, by tapping,
 * dragging and typing on scene paths. Each test checks the text dump returned by game.Screen(),
 * whose lines give an object path, optional tags such as [button] or [toggle on], and the quoted
 * texts shown. Assertions match substrings of that dump and read state from the game's services.
 * Most tests first wait for the main menu through InMenu; a few restart the game to show that
 * changes came back from the server. The helpers at the end parse the dump for card names and
 * paths, play cards on the board, and build player files changed for one test.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Multiplayer.Trials;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.UI.Windows.Options;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows.Gameplay;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	// Each screen driven from the main menu with taps and drags on the real windows, against the stand-in server.
	public class ScreenJobTests
	{
		/// <summary>
		/// Path prefixes joined with child names to address objects, both in the dump and in Tap or
		/// Drag; each ends with a slash so a child name can follow directly.
		/// </summary>
		private const string MainMenu = "UI/MainMenuWindow/";
		private const string Collection = "UI/CollectionWindow/CollectionPanel/";
		/// <summary>
		/// The shared info popup, whose Message, Button1 and Button2 children are reused by the
		/// deck, shop, quest and popup tests.
		/// </summary>
		private const string Popup = "UI/InfoPopupWindow/InfoPopup/InfoPopup(Clone)/";
		private const string CardsPage = "PageViewRenderer/View/Pages/CardsPage(Clone)/";
		private const string Stages = "UI/CampaignStageWindow/Stages/";
		private const string Gameplay = "UI/GameplayWindow/";
		private const string Tutorial = "UI/TutorialWindow/";
		/// <summary>
		/// Nested under Tutorial, so these steps only match while the tutorial window holds the
		/// first stage's tutorial object.
		/// </summary>
		private const string Stage1 = Tutorial + "TutorialRoot/Stage1Tutorial(Clone)/";
		private const string Feedback = "UI/FeedbackWindow/";

		/// <summary>
		/// Checks the menu's labels against the server's player file, then opens deck management
		/// and checks that the menu has left the screen.
		/// </summary>
		[Fact]
		public void TheMainMenuShowsThePlayersDataAndOpensTheScreens()
		{
			using (GameHarness game = new GameHarness())
			{
				// Expected values come from the same player file the server serves, so the test
				// holds whatever numbers that file contains.
				JObject player = JObject.Parse(File.ReadAllText(game.Server.PlayerFile));
				string screen = InMenu(game);
				Assert.Contains(MainMenu + "Gold/Amount \"" + player["resources"]["soft"] + "\"", screen);
				Assert.Contains(MainMenu + "Gems/Amount \"" + player["resources"]["hard"] + "\"", screen);
				Assert.Contains(MainMenu + "User/Name \"" + player["profile"]["name"] + "\"", screen);
				// The profile level is an array, and its first element is the number shown after
				// "Level".
				Assert.Contains(MainMenu + "User/Level \"Level " + player["profile"]["level"][0] + "\"", screen);
				Assert.Contains(MainMenu + "Rank/Value \"" + player["rank"] + "\"", screen);
				Assert.Contains(MainMenu + "QuestsButton [button] \"Quests\" \"new\"", screen);

				game.Tap(MainMenu + "DeckSelectButton");
				// The deck list names the player's first deck; the next line checks that no line
				// of the main menu is left in the dump.
				Assert.True(game.RunUntilScreenShows("UI/DeckManagementWindow/Decks/DeckButton [button] \"" + player["decks"][0]["name"] + "\""), game.Screen());
				Assert.DoesNotContain(MainMenu, game.Screen());
			}
		}

		/// <summary>
		/// Checks the collection's first page, a page turn, a kingdom filter, and a sort order.
		/// </summary>
		[Fact]
		public void TheCollectionFiltersByKingdomSortsAndPages()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				game.Tap(MainMenu + "CollectionButton");
				// A collection card appearing means the page has been filled, so the name checks
				// that follow are not read from an empty list.
				Assert.True(game.RunUntilScreenShows(Collection + "Cards/CollectionCard(Clone)"), game.Screen());
				ShowsCards(game, "Rodent", "Bolt", "Knight", "Toad", "Blessing", "Satyr");
				// The condition never holds, so this simply runs the game for one full second and
				// ignores the result, letting the page settle before the drag.
				game.RunUntil(() => false, 1f);

				// A drag across the card area onto the filter dropdown turns the page; the next
				// page holds only these two cards.
				game.Drag(Collection + "Cards", Collection + "FilterDropdown");
				ShowsCards(game, "Tower", "Dwarf");

				// Option 1 of the filter list, counted from zero, shows that kingdom's six cards.
				Choose(game, Collection + "FilterDropdown/Dropdown(Clone)", 1);
				ShowsCards(game, "Gears", "Mech", "Overload", "Construct", "Forge", "Warden");

				// Sort option 2 puts the same six cards in alphabetical order, as the expected
				// list shows.
				Choose(game, Collection + "SortDropdown/Dropdown(Clone)", 2);
				ShowsCards(game, "Construct", "Forge", "Gears", "Mech", "Overload", "Warden");
			}
		}

		/// <summary>
		/// An upgrade needs enough copies, shown by the fuse bar, and costs gold; Knight has 2/2
		/// and upgrades, while Satyr has 0/2 and is refused.
		/// </summary>
		[Fact]
		public void UpgradingACardSpendsGoldAndRaisesItsLevel_WithoutCopiesItAsksForMore()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				// The gold is read before the upgrade so that the cost can be checked as a
				// difference, not as a fixed balance.
				int gold = GameHarness.Service<IResourceService>().GetAmount<Gold>();
				game.Tap(MainMenu + "CollectionButton");
				game.RunUntilScreenShows("\"Knight\"");
				game.Tap(CardPath(game.Screen(), "Knight"));
				Assert.True(game.RunUntilScreenShows("UI/CardInfoWindow/UpgradeAction/FuseBar/Text \"2/2\""), game.Screen());
				game.Tap("UI/CardInfoWindow/UpgradeAction/UpgradeButton");
				// The cost popup shows the price before the purchase is confirmed; the same 50 is
				// subtracted below.
				Assert.Contains("UI/CardInfoWindow/CostPopup/Popup/GoldCost/Amount \"50\"", game.Screen());
				game.Tap("UI/CardInfoWindow/CostPopup/Popup/ActionButton");

				Assert.True(game.RunUntilScreenShows("CardVisuals(Clone)/Level \"Level 2\""), game.Screen());
				Assert.Equal(gold - 50, GameHarness.Service<IResourceService>().GetAmount<Gold>());
				// "u001" is the Knight tapped above; its level rises from 1 to 2.
				Assert.Equal(2, GameHarness.Service<ICardCollectionManager>().GetCard("u001").Level);

				game.Tap("UI/CardInfoWindow/BackButton/TextButton(Clone)");
				game.RunUntilScreenShows("\"Satyr\"");
				game.Tap(CardPath(game.Screen(), "Satyr"));
				game.RunUntilScreenShows("UI/CardInfoWindow/UpgradeAction/FuseBar/Text \"0/2\"");
				game.Tap("UI/CardInfoWindow/UpgradeAction/UpgradeButton");
				game.Tap("UI/CardInfoWindow/CostPopup/Popup/ActionButton");
				// With 0 of 2 copies the confirm tap opens a refusal popup instead of upgrading.
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"You need more copies of this card.\""), game.Screen());
				Assert.Equal(1, GameHarness.Service<ICardCollectionManager>().GetCard("u002").Level);
				// The gold is still the original amount less the Knight's 50, so the refused
				// upgrade cost nothing.
				Assert.Equal(gold - 50, GameHarness.Service<IResourceService>().GetAmount<Gold>());
			}
		}

		/// <summary>
		/// The edits, the refusals, the rename and the deletion are all checked again after a
		/// restart, so they must have reached the server.
		/// </summary>
		[Fact]
		public void AnEditedDeckIsSavedToTheServerAndComesBack_AnIncompleteDeckOrEmptyNameIsRefused_ADeckIsDeleted()
		{
			// The player gets a second deck, "Spare", holding the first deck's cards, so there is
			// a deck to delete later.
			using (GameHarness game = new GameHarness(PlayerWith(player => ((JArray)player["decks"]).Add(new JObject { ["deckId"] = "deck-2", ["name"] = "Spare", ["kingdom"] = 1, ["cards"] = player["decks"][0]["cards"] }))))
			{
				InMenu(game);
				game.Tap(MainMenu + "Deck/DeckButton(Clone)");
				// The starter deck opens full at 12 of 12 cards.
				Assert.True(game.RunUntilScreenShows("UI/DeckEditWindow/DeckPanel/CardAmount \"12 / 12\""), game.Screen());

				// Names in the deck list are shown in capitals, unlike the collection's names.
				DragOutOfDeck(game, "SATYR");
				game.Tap("UI/DeckEditWindow/CancelButton/TextButton(Clone)");
				// With 11 of 12 cards, leaving through the cancel button is refused.
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"This deck can't be saved.\""), game.Screen());
				// The second popup button keeps the editor open, since the drags that follow still
				// act on it.
				game.Tap(Popup + "Button2/TextButton(Clone)");

				Assert.True(game.RunUntilScreenShows("\"Blessing\""), game.Screen());
				game.Drag(CardPath(game.Screen(), "Blessing"), "UI/DeckEditWindow/DeckPanel");
				Assert.True(game.RunUntilScreenShows("UI/DeckEditWindow/DeckPanel/CardAmount \"12 / 12\""), game.Screen());
				// Gears is swapped for Satyr, so the deck is back at 12 cards before the rename.
				DragOutOfDeck(game, "GEARS");
				game.Drag(CardPath(game.Screen(), "Satyr"), "UI/DeckEditWindow/DeckPanel");
				Assert.True(game.RunUntilScreenShows("UI/DeckEditWindow/DeckPanel/CardAmount \"12 / 12\""), game.Screen());
				Rename(game, string.Empty);
				// An empty name is not kept; the field goes back to the deck's old name.
				Assert.Contains("UI/DeckEditWindow/NameField [input \"Starter\"]", game.Screen());
				Rename(game, "Blessed");
				// The same cancel button now leaves the editor and keeps the edits, since the menu
				// shows the new name.
				game.Tap("UI/DeckEditWindow/CancelButton/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows(MainMenu + "Deck/DeckButton(Clone) [button] \"Blessed\""), game.Screen());

				game.Tap(MainMenu + "DeckSelectButton");
				// "#2" marks the second sibling of the same name in the dump, here the Spare
				// deck's button.
				Assert.True(game.RunUntilScreenShows("UI/DeckManagementWindow/Decks/DeckButton#2 [button] \"Spare\""), game.Screen());
				game.Tap("UI/DeckManagementWindow/Decks/DeckButton#2/RemoveButton");
				// The deletion is done once no line of the dump shows "Spare".
				Assert.True(game.RunUntil(() => !game.Screen().Contains("\"Spare\"")), game.Screen());

				game.RestartGame();
				Assert.True(game.RunUntilScreenShows(MainMenu + "Deck/DeckButton(Clone) [button] \"Blessed\""), game.Screen());
				// Single() also asserts that the deleted Spare deck did not come back.
				DeckTemplate deck = GameHarness.Service<IDeckManager>().GetAllDecks().Single();
				Assert.Contains("s002", deck.CardIds);
				Assert.Contains("u002", deck.CardIds);
				// The ids of the cards added above are present, and the id of the Gears card taken
				// out is gone.
				Assert.DoesNotContain("s101", deck.CardIds);
			}
		}

		/// <summary>
		/// Wins the first chapter 2 stage, answers the feedback prompt in the menu, and checks
		/// after a restart that the stage is marked done and the next one unlocked.
		/// </summary>
		[Fact]
		public void AStageWonFromTheCampaignScreenUnlocksTheNextOnTheServer_BackInTheMenuTheGameAsksForARatingInTheStore()
		{
			using (GameHarness game = new GameHarness())
			{
				OpenChapter2(game);
				// Before the win the first stage offers 150 gold and the second stage is not
				// interactable.
				Assert.True(game.RunUntilScreenShows(Stages + "CampaignStageButton [button] \"The frontier\" \"150 gold\""), game.Screen());
				Assert.True(game.RunUntilScreenShows(Stages + "CampaignStageButton#2 [button, not interactable] \"Siege\""), game.Screen());
				game.Tap(Stages + "CampaignStageButton");
				// A longer 30 second wait covers loading the match before the end-turn button
				// appears.
				Assert.True(game.RunUntilScreenShows(Gameplay + "DoneButton [button] \"End turn\"", 30f), game.Screen());
				Assert.Equal(GameType.Campaign, GameHarness.Service<GameDataService>().GameType);

				// Units played on the front row attack the enemy base at once.
				Play(game, "u003", 0);
				// After the first unit's attack the enemy base shows strength 5.
				Assert.True(game.RunUntilScreenShows("Board/RemoteBase/Offset/Label \"5\""), game.Screen());
				// The second unit's attack wins the stage.
				Play(game, "u102", 0);
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Victory/Animation/VictoryAnimation(Clone)/Title \"Victory\""), game.Screen());
				ContinueFromRewards(game);

				Assert.True(game.RunUntilScreenShows(Feedback + "Text \"Do you enjoy the game?\""), game.Screen());
				// The starting 500 gold plus the stage's 150 gives the 650 shown.
				Assert.Contains(MainMenu + "Gold/Amount \"650\"", game.Screen());
				// The first feedback button answers yes, which leads to the rating question.
				game.Tap(Feedback + "Buttons/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows(Feedback + "Text \"Great! Would you rate it in the store?\""), game.Screen());
				Assert.Contains(Feedback + "Buttons/TextButton(Clone) [button] \"Rate\"", game.Screen());
				game.Tap(Feedback + "Buttons/TextButton(Clone)");
				Assert.True(game.RunUntil(() => !game.Screen().Contains(Feedback)), game.Screen());
				// The Rate button opens the store page; the URL Unity last opened is checked.
				Assert.Equal("market://details?id=com.pelsara.mirage", Application.lastOpenedUrl);

				game.RestartGame();
				OpenChapter2(game);
				// A stage already won shows a check mark and a smaller repeat reward of 15 gold.
				Assert.True(game.RunUntilScreenShows(Stages + "CampaignStageButton [button] \"The frontier\" \"✓\" \"15 gold\""), game.Screen());
				Assert.True(game.RunUntilScreenShows(Stages + "CampaignStageButton#2 [button] \"Siege\""), game.Screen());
				// After a full second the feedback prompt has not come back, so it is asked only
				// once.
				game.RunUntil(() => false, 1f);
				Assert.DoesNotContain(Feedback, game.Screen());
			}
		}

		/// <summary>
		/// A player whose campaign has only stage 1 open is taken straight into that stage, so this
		/// test never waits for the main menu.
		/// </summary>
		[Fact]
		public void ANewPlayersFirstStageShowsItsTutorialStepAfterStep_ItsWinCompletesItAndUnlocksTheNext()
		{
			// Each stage value replaces the campaign object of the player file.
			using (GameHarness game = new GameHarness(PlayerWith(player => player["campaign"] = JObject.Parse("{\"stage-1\": 1, \"stage-2\": 0, \"stage-3\": 0, \"stage-4\": 0}"))))
			{
				// The game takes a new player into the first stage, whose tutorial explains the board and asks for a unit.
				Continue(game, Stage1 + "Base/Text \"This is your base. If its strength drops to zero, you lose.\"");
				Continue(game, Stage1 + "FrontLine/Text \"You can place units up to your front line.\"");
				// The balloon titled "Placing units" is the step that waits for a card instead of
				// a continue tap.
				Assert.True(game.RunUntilScreenShows(Tutorial + "Balloon/TextBalloon(Clone)/Title \"Placing units\""), game.Screen());
				Play(game, "u003", 1);
				Continue(game, Stage1 + "FrontLineAdvance/Text \"Your units moving forward push your front line ahead.\"");
				Assert.True(game.RunUntilScreenShows(Stage1 + "EndTurn/Text \"Tap here to end your turn.\""), game.Screen());
				// The button reads "Your turn" and is not interactable while the tutorial still
				// holds it.
				Assert.True(game.RunUntilScreenShows(Gameplay + "DoneButton [button, not interactable] \"Your turn\""), game.Screen());
				// These plays go on row 1 and row 2, each behind an empty tile, as Play requires.
				Play(game, "u102", 1);
				Play(game, "s101", 2);
				EndTurn(game);

				// On the next turn the units move up to the front row, and from there attack the enemy base the turn after.
				Continue(game, Stage1 + "AutoMovement/Text \"At the start of your turn, your units move forward on their own.\"");
				// This step is checked by the name on the card it shows, not by a text.
				Continue(game, Stage1 + "Movement/CardPosition/CardVisuals(Clone)/Name \"Bolt\"");
				Continue(game, Stage1 + "Strength/Text \"When units fight, the stronger one survives with the difference.\"");
				Play(game, "s001", 2);
				// The stage's tutorial shows the end-turn button once no card can be played: the Knight drawn after a play costs the mana left.
				Play(game, "u001", 2);
				// Each play lowers the mana, so the end-turn button only shows once no card is
				// left that can be played.
				EndTurn(game);
				Continue(game, Tutorial + "ContinueBalloon/TextBalloon(Clone)/Title \"Combat\"");
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Victory/Animation/VictoryAnimation(Clone)/Title \"Victory\""), game.Screen());
				ContinueFromRewards(game);

				// The won stage shows a check mark and its 10 gold; the next stage is open with
				// 100 gold.
				Assert.True(game.RunUntilScreenShows(Stages + "CampaignStageButton [button] \"First steps\" \"✓\" \"10 gold\""), game.Screen());
				Assert.True(game.RunUntilScreenShows(Stages + "CampaignStageButton#2 [button] \"Counting mana\" \"100 gold\""), game.Screen());

				// The tutorial chapter unfinished, the game opens on it again.
				game.RestartGame();
				// After the restart the stage window opens again directly, without the main menu.
				Assert.True(game.RunUntilScreenShows(Stages + "CampaignStageButton#2 [button] \"Counting mana\" \"100 gold\""), game.Screen());
				Assert.Contains(Stages + "CampaignStageButton [button] \"First steps\" \"✓\"", game.Screen());
			}
		}

		/// <summary>
		/// Starting a casual search sets the game type, and cancelling it goes back to the menu
		/// with no match state left.
		/// </summary>
		[Fact]
		public void MatchmakingSearchesWithTheChosenDeckAndCancelReturnsToTheMenu()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				game.Tap(MainMenu + "PlayButton");
				game.Tap("UI/BattleModeStartWindow/CasualButton");
				Assert.True(game.RunUntilScreenShows("UI/BattleModeStartWindow/DeckSelect/Deck/DeckButton(Clone) [button] \"Starter\""), game.Screen());
				game.Tap("UI/BattleModeStartWindow/DeckSelect/StartButton/TextButton(Clone)");
				// Read at once, without waiting, so the matchmaking window is already shown when
				// the start tap returns.
				Assert.Contains("UI/MatchmakingWindow/Header \"Searching for an opponent", game.Screen());
				Assert.Equal(GameType.Casual, GameHarness.Service<GameDataService>().GameType);

				game.Tap("UI/MatchmakingWindow/CancelButton");
				Assert.True(game.RunUntilScreenShows(MainMenu + "PlayButton"), game.Screen());
				// Three seconds pass so that a late matchmaking result would have time to show
				// before the checks.
				game.RunUntil(() => false, 3f);
				Assert.DoesNotContain("MatchmakingWindow", game.Screen());
				// A cancelled search leaves no match state in the game service.
				Assert.Null(GameHarness.Service<IGameService>().MatchState);
			}
		}

		/// <summary>
		/// Paying 100 gold unlocks trials and starts a search; reopening the window offers to
		/// continue.
		/// </summary>
		[Fact]
		public void TrialsUnlockWithGoldAndStartMatchmaking()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				game.Tap(MainMenu + "TrialsButton");
				Assert.True(game.RunUntilScreenShows("UI/TrialsStartWindow/TrialsCost/Amount \"100\""), game.Screen());
				game.Tap("UI/TrialsStartWindow/StartButton/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows("UI/MatchmakingWindow/Header"), game.Screen());
				Assert.True(GameHarness.Service<ITrialsService>().Unlocked);

				game.Tap("UI/MatchmakingWindow/CancelButton");
				game.RunUntilScreenShows(MainMenu + "TrialsButton");
				game.Tap(MainMenu + "TrialsButton");
				// Once unlocked, the start button reads "Continue Trials" instead of "Unlock
				// Trials".
				Assert.True(game.RunUntilScreenShows("UI/TrialsStartWindow/StartButton/TextButton(Clone) [button] \"Continue Trials\""), game.Screen());
			}
		}

		[Fact]
		public void WithTooLittleGoldTrialsStayLocked()
		{
			// 99 gold is one short of the 100 the trials cost.
			using (GameHarness game = new GameHarness(PlayerWith(player => player["resources"]["soft"] = 99)))
			{
				InMenu(game);
				game.Tap(MainMenu + "TrialsButton");
				game.RunUntilScreenShows("UI/TrialsStartWindow/TrialsCost/Amount \"100\"");
				game.Tap("UI/TrialsStartWindow/StartButton/TextButton(Clone)");
				// The tap is given a full second to act before the checks.
				game.RunUntil(() => false, 1f);
				Assert.Contains("UI/TrialsStartWindow/StartButton/TextButton(Clone) [button] \"Unlock Trials\"", game.Screen());
				Assert.DoesNotContain("MatchmakingWindow", game.Screen());
				Assert.False(GameHarness.Service<ITrialsService>().Unlocked);
			}
		}

		/// <summary>
		/// Spends the starting 500 gold: 100 on an offer, 300 on a pack, and then the pack is
		/// refused with only 100 left.
		/// </summary>
		[Fact]
		public void ShopOffersAndPacksAreBoughtWithGoldAndShowTheirCards_WithoutGoldItRefuses()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				game.Tap(MainMenu + "ShopButton");
				Assert.True(game.RunUntilScreenShows(CardsPage + "CardOffers/CardOffer#2/Buy/BuyButton(Clone) [button] \"100\""), game.Screen());
				game.Tap(CardsPage + "CardOffers/CardOffer#2/Buy/BuyButton(Clone)");
				Assert.Contains(Popup + "Message \"Buy this for 100 gold?\"", game.Screen());
				game.Tap(Popup + "Button1/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Cards/CardHolder/Card/CardVisuals(Clone)/Name \"Satyr\""), game.Screen());
				// 500 less the offer's 100 leaves 400.
				Assert.Equal(400, GameHarness.Service<IResourceService>().GetAmount<Gold>());
				ContinueFromRewards(game);
				Assert.True(game.RunUntilScreenShows("UI/ShopWindow/BackButton"), game.Screen());
				// The bought offer is gone from the page.
				Assert.DoesNotContain("CardOffer#2", game.Screen());

				game.Tap(CardsPage + "Packs/Product/Buy/BuyButton(Clone)");
				game.Tap(Popup + "Button1/TextButton(Clone)");
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Cards/CardHolder/Card/CardVisuals(Clone)/Name"), game.Screen());
				// 400 less the pack's 300 leaves 100.
				Assert.Equal(100, GameHarness.Service<IResourceService>().GetAmount<Gold>());
				// The pack's cards come from the server, and this card id is expected among them.
				Assert.True(GameHarness.Service<ICardCollectionManager>().Contains("u004"));
				ContinueFromRewards(game);

				// Leaving and reopening the shop twice checks that the prices are shown the same
				// way each time it opens.
				for (int i = 0; i < 2; i++)
				{
					game.Tap("UI/ShopWindow/BackButton/TextButton(Clone)");
					InMenu(game);
					game.Tap(MainMenu + "ShopButton");
					Assert.True(game.RunUntilScreenShows(CardsPage + "Packs/Product/Buy/BuyButton(Clone) [button] \"300\""), game.Screen());
					Assert.Contains("PageViewRenderer/View/Pages/SoftCurrencyPage(Clone)/BestOffer/Product/Buy/BuyButton(Clone) [button] \"50\"", game.Screen());
					// The hard currency offer shows "n/a" in place of a price.
					Assert.Contains("PageViewRenderer/View/Pages/HardCurrencyPage(Clone)/BestOffer/Product/Buy/BuyButton(Clone) [button] \"n/a\"", game.Screen());
				}

				game.Tap(CardsPage + "Packs/Product/Buy/BuyButton(Clone)");
				// 100 gold is short of the pack's 300, so a popup refuses the purchase.
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"Not enough gold.\""), game.Screen());
				Assert.Equal(100, GameHarness.Service<IResourceService>().GetAmount<Gold>());

				game.Tap(Popup + "Window/PopupWindow(Clone)/CloseButton");
				game.Tap("UI/ShopWindow/BackButton/TextButton(Clone)");
				// StartCasualMatch returns the screen dump of the started match.
				string match = game.StartCasualMatch();
				// Lines of the hand's cards that carry a name are counted, one per card, so the
				// opening hand holds 4 cards.
				Assert.Equal(4, match.Split('\n').Count(l => l.StartsWith(Gameplay + "PlayerCards/Hand/HandAnchor/CardVisuals(Clone)") && l.Contains("/Name ")));
				Assert.Contains(Gameplay + "LocalMana/Label \"3\"", match);
			}
		}

		/// <summary>
		/// A store purchase whose payment is declined leaves the gems unchanged and shows no
		/// rewards.
		/// </summary>
		[Fact]
		public void AnUnpaidStorePurchaseFailsAndGivesNothing()
		{
			using (GameHarness game = new GameHarness())
			{
				// The purchase failure is only visible in the log, so each logged message is
				// appended here.
				string log = string.Empty;
				Action<string, string, LogType> onLog = (message, stack, type) => log += message + "\n";
				Debug.OnLogEvent += onLog;
				try
				{
					InMenu(game);
					int gems = GameHarness.Service<IResourceService>().GetAmount<Gems>();
					game.Tap(MainMenu + "ShopButton");
					string buy = "PageViewRenderer/View/Pages/HardCurrencyPage(Clone)/BestOffer/Product/Buy/BuyButton(Clone)";
					Assert.True(game.RunUntilScreenShows(buy), game.Screen());
					game.Tap(buy);
					// The wait ends once the failure message for that product is logged; the log
					// is the failure message when it does not.
					Assert.True(game.RunUntil(() => log.Contains("OnPurchaseFailed: FAIL. Product: 'gems_small', PurchaseFailureReason: PaymentDeclined")), log);
					// Another second passes so that a late reward would show before the checks.
					game.RunUntil(() => false, 1f);
					Assert.Equal(gems, GameHarness.Service<IResourceService>().GetAmount<Gems>());
					Assert.DoesNotContain("RewardDisplayWindow", game.Screen());
					Assert.Contains("UI/ShopWindow/BackButton", game.Screen());
				}
				finally
				{
					// Removed in finally so that the handler stops collecting after this test,
					// even when an assertion throws.
					Debug.OnLogEvent -= onLog;
				}
			}
		}

		/// <summary>
		/// Only the finished second quest has a claim button; claiming it adds 100 gold and starts
		/// a timer for the next quest.
		/// </summary>
		[Fact]
		public void ACompletedQuestIsClaimedAndItsRewardShownThenTheQuestsAgain_AnUnfinishedOneCannotBe()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				int gold = GameHarness.Service<IResourceService>().GetAmount<Gold>();
				game.Tap(MainMenu + "QuestsButton");
				Assert.True(game.RunUntilScreenShows("UI/QuestWindow/Quests/Quest#2/Active/ClaimButton [button] \"Claim\""), game.Screen());
				Assert.DoesNotContain("UI/QuestWindow/Quests/Quest/Active/ClaimButton", game.Screen());
				// The first quest is at 0 of 3, so it has no claim button.
				Assert.Contains("UI/QuestWindow/Quests/Quest/Active/Progress/Text \"0 / 3\"", game.Screen());

				game.Tap("UI/QuestWindow/Quests/Quest#2/Active/ClaimButton");
				Assert.True(game.RunUntilScreenShows("UI/RewardDisplayWindow/Gold/Amount \"100\""), game.Screen());
				// The gold is waited for, not read at once, because the balance can change after
				// the reward is shown.
				Assert.True(game.RunUntil(() => GameHarness.Service<IResourceService>().GetAmount<Gold>() == gold + 100), game.Screen());
				// Index 1 is the second quest, the one shown as Quest#2.
				Assert.True(GameHarness.Service<QuestService>().Quests[1].Granted);
				ContinueFromRewards(game);
				Assert.True(game.RunUntilScreenShows("UI/QuestWindow/Quests/Quest#2/TimerVisuals/Timer \"New quest in"), game.Screen());
			}
		}

		/// <summary>
		/// Every rank in the server's configuration must appear on the ladder with its gold reward.
		/// </summary>
		[Fact]
		public void TheRankRewardsLadderListsEveryRanksReward()
		{
			using (GameHarness game = new GameHarness())
			{
				// config.json sits in the same folder as the player file.
				JObject config = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(game.Server.PlayerFile), "config.json")));
				InMenu(game);
				game.Tap(MainMenu + "RankRewardsButton");
				Assert.True(game.RunUntilScreenShows("UI/RankRewardsPopupWindow/Rewards/RankReward"), game.Screen());
				string screen = game.Screen();
				foreach (JToken rank in config["game"]["ranks"])
				{
					// Each check searches the whole dump, so it shows that the rank and the reward
					// text are present, not which row holds them.
					Assert.Contains("/Rank \"" + rank["rank"] + "\"", screen);
					Assert.Contains("/RewardText \"" + rank["rewards"]["resources"]["soft"] + " gold\"", screen);
				}
				Assert.Contains("UI/RankRewardsPopupWindow/ResetTimer \"Reset in", screen);
				game.Tap("UI/RankRewardsPopupWindow/BackButton");
				Assert.True(game.RunUntil(() => !game.Screen().Contains("RankRewardsPopupWindow")), game.Screen());
			}
		}

		/// <summary>
		/// The sound and language options are stored and survive a restart.
		/// </summary>
		[Fact]
		public void OptionsSwitchSoundAndLanguageAndKeepThem()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				game.Tap(MainMenu + "SettingsButton");
				Assert.True(game.RunUntilScreenShows("UI/OptionsWindow/Content/SoundFXToggle [toggle on]"), game.Screen());
				game.Tap("UI/OptionsWindow/Content/SoundFXToggle");
				Assert.Contains("UI/OptionsWindow/Content/SoundFXToggle [toggle off]", game.Screen());
				// The toggle's state is kept in OptionsData and read back with a default of false.
				Assert.True(OptionsData.GetData(OptionsDataKey.SoundFXMuted, false));

				// Language option 0 is French, as the check that follows shows.
				Choose(game, "UI/OptionsWindow/Content/Language", 0);
				Assert.True(game.RunUntil(() => GameHarness.Service<Pelsara.Framework.Localization.StormboundLocalizationService>().GetLanguage() == "french"), game.Screen());
				game.Tap("UI/OptionsWindow/Content/CloseButton");
				// The menu's level label now reads in French.
				Assert.True(game.RunUntilScreenShows(MainMenu + "User/Level \"Niveau 1\""), game.Screen());

				game.RestartGame();
				Assert.True(game.RunUntilScreenShows(MainMenu + "User/Level \"Niveau 1\""), game.Screen());
				Assert.True(OptionsData.GetData(OptionsDataKey.SoundFXMuted, false));
			}
		}

		/// <summary>
		/// Popups show their message and buttons, and the status window covers the wait while a
		/// quest is replaced.
		/// </summary>
		[Fact]
		public void PopupsShowTheirMessageAndButtons_TheBusyWindowCoversAWait()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				game.Tap(MainMenu + "ChangeNameButton");
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"Register on Kongregate to choose your name.\""), game.Screen());
				Assert.Contains(Popup + "Button1/TextButton(Clone) [button] \"To Kongregate\"", game.Screen());
				game.Tap(Popup + "Window/PopupWindow(Clone)/CloseButton");
				Assert.True(game.RunUntil(() => !game.Screen().Contains("UI/InfoPopupWindow")), game.Screen());

				game.Tap(MainMenu + "QuestsButton");
				Assert.True(game.RunUntilScreenShows("UI/QuestWindow/Quests/Quest/Active/CancelButton"), game.Screen());
				game.Tap("UI/QuestWindow/Quests/Quest/Active/CancelButton");
				Assert.True(game.RunUntilScreenShows(Popup + "Message \"Watch an ad to replace this quest?\""), game.Screen());
				game.Tap(Popup + "Button1/TextButton(Clone)");
				// Window is cast to so that its State can be read.
				IWindow status = GameHarness.Service<IWindowService>().GetWindow(WindowID.StatusWindow);
				// The status window is already shown right after the confirm tap, before any frame
				// has run.
				Assert.Equal(WindowState.Shown, ((Window)status).State);
				Assert.True(game.RunUntil(() => ((Window)status).State == WindowState.Hidden), game.Screen());
				// The replaced quest has a new title once the wait is over.
				Assert.True(game.RunUntilScreenShows("UI/QuestWindow/Quests/Quest/Active/Title \"Champion\""), game.Screen());
			}
		}

		/// <summary>
		/// The collection's tutorial shows its two steps the first time only; reopening the window
		/// a second time shows no tutorial.
		/// </summary>
		[Fact]
		public void AWindowsTutorialShowsItsStepsOnceAndTapsContinue()
		{
			using (GameHarness game = new GameHarness())
			{
				InMenu(game);
				game.Tap(MainMenu + "CollectionButton");
				Assert.True(game.RunUntilScreenShows("UI/TutorialWindow/TutorialRoot/CollectionTutorial(Clone)/Filter/Text \"Pick a kingdom here to see its cards.\""), game.Screen());
				Assert.True(game.RunUntilScreenShows("UI/TutorialWindow/ContinueButton"), game.Screen());
				game.Tap("UI/TutorialWindow/ContinueButton");
				Assert.True(game.RunUntilScreenShows("CollectionTutorial(Clone)/Card/Text \"Tap a card to see it and upgrade it.\""), game.Screen());
				Assert.True(game.RunUntilScreenShows("UI/TutorialWindow/ContinueButton"), game.Screen());
				game.Tap("UI/TutorialWindow/ContinueButton");
				Assert.True(game.RunUntil(() => !game.Screen().Contains("CollectionTutorial(Clone)")), game.Screen());

				game.Tap("UI/CollectionWindow/BackButton");
				Assert.True(game.RunUntilScreenShows(MainMenu + "CollectionButton"), game.Screen());
				game.Tap(MainMenu + "CollectionButton");
				Assert.True(game.RunUntilScreenShows(Collection + "Cards/CollectionCard(Clone)"), game.Screen());
				// A full second passes so that a late tutorial would have time to show before the
				// check.
				game.RunUntil(() => false, 1f);
				Assert.DoesNotContain("CollectionTutorial", game.Screen());
			}
		}

		// Once the hand is active and holds it, drags the hand's card of that template onto the first free tile of that row (0 is the enemy's front row) with a free tile in front.
		private static void Play(GameHarness game, string templateId, int row)
		{
			// Proceeds only once the hand is active and holds a card of that template; any copy
			// may be the one played.
			IGameService gameService = GameHarness.Service<IGameService>();
			Assert.True(game.RunUntil(() => GameHarness.Service<PlayerCardVisualsController>().HandVisualsController.IsHandActive && HandCards().Any(v => ((Card)v.Item).TemplateID == templateId)), game.Screen());
			CardVisuals visuals = HandCards().First(v => ((Card)v.Item).TemplateID == templateId);
			// The mana is recorded before the drag, because a drop in mana is the only sign that
			// the play went through, so the card must cost at least 1.
			int mana = gameService.LocalPlayer.CurrentMana;
			GameBoard board = gameService.GameBoard;
			// Tiles are searched in board index order, where index = y * Width + x. Beyond row 0
			// the tile at the same x one row lower must be empty: with Width 4, row 2 and x 1 it
			// checks board[5]. First throws when no tile qualifies.
			Tile tile = Enumerable.Range(0, board.Count).Select(i => board[i]).First(t => t.TileObject == null && t.Coordinates.y == row && (row == 0 || board[(row - 1) * board.Width + t.Coordinates.x].TileObject == null));
			// The drag goes from the card's scene path to the path of that tile's visuals.
			game.Drag(GameHarness.PathOf(visuals.transform), GameHarness.PathOf(GameHarness.Service<VisualsManager>().GetTileVisuals(tile).transform));
			Assert.True(game.RunUntil(() => gameService.LocalPlayer.CurrentMana < mana), game.Screen());
		}

		private static CardVisuals[] HandCards()
		{
			// Hand cards are the CardVisuals parented directly under an object named HandAnchor;
			// FindObjectsOfType returns only active objects.
			return UnityEngine.Object.FindObjectsOfType<CardVisuals>().Where(v => v.transform.parent != null && v.transform.parent.name == "HandAnchor").ToArray();
		}

		// Taps the tutorial's continue button once the screen shows the step's text.
		private static void Continue(GameHarness game, string step)
		{
			// && means the button is only waited for once the step has shown; "[button]" there
			// requires the continue button to be interactable.
			Assert.True(game.RunUntilScreenShows(step) && game.RunUntilScreenShows("UI/TutorialWindow/ContinueButton [button]"), game.Screen());
			game.Tap("UI/TutorialWindow/ContinueButton");
		}

		private static void EndTurn(GameHarness game)
		{
			// "[button] \"End turn\"" does not match the "[button, not interactable] \"Your
			// turn\"" state, so this waits until the player can end the turn.
			Assert.True(game.RunUntilScreenShows(Gameplay + "DoneButton [button] \"End turn\""), game.Screen());
			game.Tap(Gameplay + "DoneButton");
		}

		/// <summary>
		/// Opens the chapter 2 stage window from the main menu and waits for its header.
		/// </summary>
		private static void OpenChapter2(GameHarness game)
		{
			InMenu(game);
			game.Tap(MainMenu + "CampaignButton");
			Assert.True(game.RunUntilScreenShows("UI/CampaignGroupWindow/chapter-2 [button] \"Chapter 2\""), game.Screen());
			game.Tap("UI/CampaignGroupWindow/chapter-2");
			Assert.True(game.RunUntilScreenShows("UI/CampaignStageWindow/KingdomName \"CHAPTER 2\""), game.Screen());
		}

		// Taps on through the shown rewards until their window has closed.
		private static void ContinueFromRewards(GameHarness game)
		{
			// The rewards window is read from the window service so that its state can be polled.
			Window rewards = (Window)GameHarness.Service<IWindowService>().GetWindow(WindowID.RewardDisplayWindow);
			// At most 30 rounds; each round waits up to 5 seconds for the continue button, taps it
			// when found, then runs half a second.
			for (int i = 0; i < 30 && rewards.State != WindowState.Hidden; i++)
			{
				// GameObject.Find only returns active objects, so this waits until the button is
				// shown.
				if (game.RunUntil(() => GameObject.Find("UI/RewardDisplayWindow/Continue") != null, 5f))
				{
					game.Tap("UI/RewardDisplayWindow/Continue");
				}
				game.RunUntil(() => false, 0.5f);
			}
			// Fails if the window is still open after the rounds.
			Assert.True(game.RunUntil(() => rewards.State == WindowState.Hidden), game.Screen());
		}

		/// <summary>
		/// The main menu counts as shown once its deck button appears; the dump from that moment is
		/// returned.
		/// </summary>
		private static string InMenu(GameHarness game)
		{
			// Waits for the menu deck button, which is only present once the menu is shown.
			Assert.True(game.RunUntilScreenShows(MainMenu + "Deck/DeckButton(Clone)"), game.Screen());
			return game.Screen();
		}

		// Runs until the collection page shows the cards of these names, in this order.
		private static void ShowsCards(GameHarness game, params string[] names)
		{
			// Fails after 5 seconds, and the message lists the names actually shown.
			Assert.True(game.RunUntil(() => CardNames(game.Screen()).SequenceEqual(names), 5f), string.Join(", ", CardNames(game.Screen())));
		}

		// The names shown by the cards of the collection page, in their order.
		private static string[] CardNames(string screen)
		{
			// Keeps lines under the collection's Cards with a name label, and cuts each from its
			// first quote. A line ending /Name "Bolt" gives "Bolt", and Trim('"') then leaves
			// Bolt.
			return screen.Split('\n')
				.Where(line => line.StartsWith(Collection + "Cards/") && line.Contains("/CardVisuals(Clone)/Name \""))
				.Select(line => line.Substring(line.IndexOf('"')).Trim().Trim('"'))
				.ToArray();
		}

		// Drags the deck card of that name out to the collection: the deck keeps every other card.
		private static void DragOutOfDeck(GameHarness game, string name)
		{
			// The expected rest is taken before the drag, in the deck's order.
			string[] others = DeckCardNames(game.Screen()).Where(n => n != name).ToArray();
			// The card is dragged from its object, the path before its name label.
			game.Drag(ObjectPath(game.Screen(), "/Name \"" + name + "\""), "UI/DeckEditWindow/CollectionPanel/Cards");
			// Done once the deck lists exactly the other cards, in the same order.
			Assert.True(game.RunUntil(() => DeckCardNames(game.Screen()).SequenceEqual(others)), game.Screen());
		}

		private static string[] DeckCardNames(string screen)
		{
			// Lines holding CardVisuals are left out, so only the deck list's own name labels are
			// read.
			return screen.Split('\n')
				.Where(line => line.StartsWith("UI/DeckEditWindow/DeckPanel/DeckCards/") && line.Contains("/Name \"") && !line.Contains("CardVisuals"))
				.Select(line => line.Substring(line.IndexOf('"')).Trim().Trim('"'))
				.ToArray();
		}

		// The path of the card visuals showing the name.
		private static string CardPath(string screen, string name)
		{
			// ObjectPath gives the part of the line before the visuals' name label, and the
			// visuals' own name is added back. For
			// ".../CollectionCard(Clone)/CardVisuals(Clone)/Name \"Knight\"" the result is
			// ".../CollectionCard(Clone)/CardVisuals(Clone)".
			return ObjectPath(screen, "/CardVisuals(Clone)/Name \"" + name + "\"") + "/CardVisuals(Clone)";
		}

		// The path of the object holding the line that ends so, up to where the ending starts.
		private static string ObjectPath(string screen, string ending)
		{
			// Only the first matching line is used; First throws if no line matches.
			string line = screen.Split('\n').First(l => l.Contains(ending));
			// The path is cut where the ending first occurs in that line.
			return line.Substring(0, line.IndexOf(ending));
		}

		/// <summary>
		/// Opens a dropdown and taps one item of its list, given as an index counted from zero.
		/// </summary>
		private static void Choose(GameHarness game, string dropdownPath, int option)
		{
			// The first tap opens the list, so the item exists for the second tap.
			game.Tap(dropdownPath);
			game.Tap(dropdownPath + "/Dropdown List/Item " + option);
		}

		private static void Rename(GameHarness game, string name)
		{
			// The text typed replaces the name field's contents.
			game.Type("UI/DeckEditWindow/NameField", name);
			// Runs a tenth of a second before the caller reads the screen.
			game.RunUntil(() => false, 0.1f);
		}

		// The server's player with a change (its file beside the tests' build).
		private static Action<JObject> PlayerWith(Action<JObject> change)
		{
			// The returned action receives the harness settings and is applied to them before the
			// player file is used.
			return settings =>
			{
				// The player file named in the settings is found relative to the test build's
				// folder.
				string file = Path.Combine(AppContext.BaseDirectory, (string)settings["playerFile"]);
				JObject player = JObject.Parse(File.ReadAllText(file));
				change(player);
				// Each call writes a new file named with a fresh GUID, so the shared file is left
				// unchanged and each harness reads its own copy.
				string changed = Path.Combine(Path.GetTempPath(), "mirage-player-" + Guid.NewGuid().ToString("N") + ".json");
				File.WriteAllText(changed, player.ToString());
				// The settings now point at the changed copy.
				settings["playerFile"] = changed;
			};
		}
	}
}
