/*
 * Plays a match inside a GameHarness and pushes hand-written batches of server results into it
 * through the cheat message, waiting after each batch until the result queue has finished and
 * stopped playing. Unity's log callback collects exception messages, and the play and send helpers
 * fail as soon as one appears. After the fixed batches, the test lends card visuals one ability
 * effect after another and sends an ability result for each card, so that every effect gets shown.
 * It restores the cards' own effects in the finally block. It then checks that every serialized
 * result type and every effect name reached the listeners. The static helpers build the result
 * JSON with single quotes and $me/$cpu placeholders, which send swaps for double quotes and the
 * real player ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Enums;
using Pelsara.Mirage;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.UI.CardVisualization;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	// Every result kind and every card ability effect, sent back by the stand-in server's cheat message, plays to the end.
	public class CheatResultTests
	{
		/// <summary>
		/// Prefix of the gameplay window's paths in the text that game.Screen returns; the mana
		/// check appends "LocalMana/Label" to it.
		/// </summary>
		private const string Gameplay = "UI/GameplayWindow/";

		// Batches of results as the server sends them, with single quotes; $me and $cpu are the players, c0..c3 the cards in hand,
		// tile-N the tile at (N % 4, N / 4). The bases stand on tile-1 ($cpu) and tile-17 ($me).
		private static readonly string[] Batches =
		{
			"[{'type':'GameStartedResult','values':{}}," +
			Spawn("Unit", "u1", "u001", "$me", 12) + "," + Spawn("Unit", "u2", "u002", "$cpu", 8) + "," +
			Spawn("Unit", "u3", "u003", "$me", 15) + "," + Spawn("Unit", "u4", "u004", "$cpu", 7) + "," +
			Spawn("Hero", "h1", "h101", "$me", 13) + "," + Spawn("Hero", "h2", "h101", "$cpu", 5) + "," +
			Spawn("Building", "b1", "b001", "$me", 14) + "," + Spawn("Building", "b2", "b201", "$cpu", 6) + "," +
			"{'type':'OnSpawnTriggeredResult','values':{'tileObjectId':'u1'}}," +
			"{'type':'OnActivateTriggeredResult','values':{'tileObjectId':'b1'}}," +
			Spawn("Unit", "u5", "u101", "$me", 10) + "," + Spawn("Hero", "h3", "h101", "$cpu", 4) + "," + Spawn("Hero", "h4", "h101", "$cpu", 3) + "," +
			"{'type':'TileObjectActivationCompleted','values':{'tileObjectId':'h1'}}]",

			"[{'type':'TileObjectAdvancedResult','values':{'tileObjectId':'u3','targetId':'tile-11'}}," +
			"{'type':'TileObjectPushedResult','values':{'tileObjectId':'h2','targetId':'tile-9'}}," +
			"{'type':'TileObjectAdvancedResult','values':{'tileObjectId':'h4','targetId':'tile-2'}}," +
			Attack("u1", "u2", 3, 3, 0, 1) + "," +
			"{'type':'OnCombatTriggeredResult','values':{'tileObjectId':'u1'}}," +
			"{'type':'OnDeathTriggeredResult','values':{'tileObjectId':'u1'}}," + Destroyed("u1") + "," +
			Attack("h1", "u2", 1, 1, 7, 0) + "," + Destroyed("u2") + "," +
			Attack("u3", "h2", 2, 2, 0, 6) + "," + Destroyed("u3") + "," +
			Attack("h1", "h2", 6, 6, 1, 0) + "," + Destroyed("h2") + "," +
			Attack("u4", "b1", 5, 5, 1, 0) + "," + Destroyed("b1") + "," +
			Attack("h1", "b2", 1, 1, 0, 3) + "," + Destroyed("h1") + "," +
			Attack("u4", "base-$me", 1, 1, 0, 9) + "," + Destroyed("u4") + "," +
			Attack("h3", "base-$me", 8, 8, 0, 1) + "," + Destroyed("h3") + "]",

			"[{'type':'TileObjectFrozeResult','values':{'tileObjectId':'u5'}}," +
			"{'type':'TileObjectDefrozeResult','values':{'tileObjectId':'u5'}}," +
			"{'type':'TileObjectPoisonedResult','values':{'tileObjectId':'u5'}}," +
			"{'type':'PoisonStatusActivatedResult','values':{'tileObjectId':'u5','amount':1}}," +
			"{'type':'TileObjectDamagedResult','values':{'tileObjectId':'u5','amount':1}}," +
			"{'type':'TileObjectStrengthChangedResult','values':{'tileObjectId':'u5','strength':3}}," +
			"{'type':'TileObjectStrengthChangedResult','values':{'tileObjectId':'u5','strength':5}}," +
			"{'type':'TileObjectDamagedResult','values':{'tileObjectId':'b2','amount':1}}," +
			"{'type':'TileObjectStrengthChangedResult','values':{'tileObjectId':'b2','strength':2}}," +
			"{'type':'TileObjectFrozeResult','values':{'tileObjectId':'h4'}}," +
			"{'type':'TileObjectDefrozeResult','values':{'tileObjectId':'h4'}}," +
			"{'type':'PoisonStatusActivatedResult','values':{'tileObjectId':'h4','amount':1}}," +
			"{'type':'TileObjectConvertedResult','values':{'tileObjectId':'u5','newControllerId':'$cpu'}}," +
			"{'type':'TileObjectConvertedResult','values':{'tileObjectId':'h4','newControllerId':'$me'}}]",

			"[{'type':'TurnEndedResult','values':{'playerId':'$me'}}," +
			"{'type':'TurnStartedResult','values':{'playerId':'$cpu'}}," +
			"{'type':'TurnEndedResult','values':{'playerId':'$cpu'}}," +
			"{'type':'TurnStartedResult','values':{'playerId':'$me'}}," +
			"{'type':'MaxManaChangedResult','values':{'playerId':'$me','newValue':5}}," +
			"{'type':'ManaChangedResult','values':{'playerId':'$me','newValue':5}}," +
			Drawn("c20", "u003") + "," +
			"{'type':'CardPlayedResult','values':{'cardId':'c0','tileId':'tile-13'}}," +
			"{'type':'CardDiscardedResult','values':{'playerId':'$me','cardId':'c1'}}," +
			"{'type':'CardRecycledResult','values':{'cardId':'c2'}}," +
			"{'type':'CardRemovedResult','values':{'cardId':'c3'}}," +
			"{'type':'CardReturnedResult','values':{'cardId':'c1'}}," +
			"{'type':'CardCreatedResult','values':{'playerId':'$me','templateId':'u001','cardId':'c21','level':1}}," +
			"{'type':'DeckResetResult','values':{'playerId':'$me','deckSize':8}}," +
			"{'type':'GameResumedResult','values':{}}]",

			"[{'type':'BlizzardAbilityActivatedResult','values':{}}," +
			"{'type':'BoostAbilityActivatedResult','values':{'tileObjectId':'u5','amount':1}}," +
			"{'type':'CleaveAbilityActivatedResult','values':{'targetTileId':'tile-10'}}," +
			"{'type':'DirectDamageAbilityActivatedResult','values':{'playerId':'$me','tileObjectId':'u5'}}," +
			"{'type':'FreezeAbilityActivatedResult','values':{'targetTileId':'tile-10','affectedTileIds':['tile-10','tile-6']}}," +
			"{'type':'GainManaAbilityActivatedResult','values':{'sourceId':'b2','amount':1}}," +
			"{'type':'HealAbilityActivatedResult','values':{'sourceTileObjectId':'b2','targetTileObjectIds':['u5']}}," +
			"{'type':'IncreaseManaAbilityActivatedResult','values':{'tileObjectId':'b2','amount':1}}," +
			"{'type':'LadyRimeAbilityActivatedResult','values':{'tileObjectId':'u5','amount':1}}]",

			// The pieces and cards the abilities below act on; u5 ($cpu) and b2 ($cpu) stand on tile-10 and tile-6.
			"[" + Spawn("Unit", "e1", "u001", "$me", 12) + "," + Spawn("Unit", "e2", "u002", "$cpu", 8) + "," +
			Spawn("Hero", "e3", "h101", "$me", 13) + "," + Spawn("Building", "e4", "b001", "$me", 14) + "," +
			Spawn("Hero", "e5", "h101", "$me", 9) + "," + Spawn("Hero", "e6", "h101", "$me", 15) + "," +
			Spawn("Unit", "e7", "u003", "$cpu", 11) + "," + Drawn("c41", "u001") + "," + Drawn("c42", "u003") + "]",
		};

		// The abilities that send more than one entry from the player's piece onto tile-8 and tile-10 (see Effect): their trigger,
		// acting player and entries, then the results the server sends after them. Heroes that are used up (e5, e6) are destroyed,
		// pieces moved (e3, e7) are pushed, cards shown as discarded or played leave the hand. The $cpu unit e2 fights on combat
		// and the hero e3 acts on death: their cards' visuals show those triggers.
		private static readonly Dictionary<string, string> EffectValues = new Dictionary<string, string>
		{
			{ "ConstructHeroAbilityEffectListener", Values(1, "$me", Entry(9, "5:0")) + "," + Destroyed("e5") },
			{ "DragonHeroAbilityEffectListener", Values(1, "$me", Entry(15, "8:1 14:1 5:0")) + "," + Destroyed("e6") },
			{ "FlamingCycloneEffectListener", Values(1, "$me", Entry(11, "7:0") + "," + Entry(11, "11:1")) + "," + Pushed("e7", 7) },
			{ "GenericPushPullDamageAbilityEffectListener", Values(1, "$me", Entry(7, "11:0") + "," + Entry(7, "7:1")) + "," + Pushed("e7", 11) },
			{ "GenericAreaDamageListener", Values(2, "$cpu", Entry(8, "12:1")) },
			{ "RandomBoltDamageListener", Values(3, "$me", Entry(13, "8:1 10:1")) },
			{ "HeraldsHymnEffectListener", Values(1, "$me", Entry(12, "") + "," + Entry(12, "12:1 13:1")) },
			{ "LadyRimeAbiltiyEffectListener", Values(1, "$me", Entry(13, "", 2) + "," + Entry(13, "13:2")) },
			{ "MomentsPeaceEffectListener", Values(1, "$me", Entry(12, "12:0") + "," + Entry(12, "12:1 8:0")) },
			{ "SwiftVengeanceEffectListener", Values(1, "$me", Entry(12, "1:1") + "," + Entry(12, "8:0")) },
			{ "ToxicSacrificeEffectListener", Values(1, "$me", Entry(12, "12:0") + "," + Entry(12, "8:1 10:1")) },
			{ "ToadHeroAbiltiyEffectListener", Values(1, "$me", Entry(13, "13:1") + "," + Entry(13, "13:0 16:0")) + "," + Pushed("e3", 16) },
			{ "GenericDiscardListener", Values(1, "$me", Entry(12, "", 1, "c1")) + ",{'type':'CardDiscardedResult','values':{'playerId':'$me','cardId':'c1'}}" },
			{ "GenericReplaceCardListener", Values(1, "$me", Entry(12, "", 1, "c20,c43")) + ",{'type':'CardDiscardedResult','values':{'playerId':'$me','cardId':'c20'}}," + Drawn("c43", "u002") },
			{ "RecruitHeroAbilityEffectListener", Values(1, "$me", Entry(13, "", 1, "{\\'originalTemplateId\\':\\'u001\\',\\'templateId\\':\\'u001-recruit\\',\\'manaCost\\':1,\\'strength\\':1,\\'movement\\':1,\\'subType\\':\\'\\'}")) },
			{ "SatyrHeroAbilityEffectListener", Values(1, "$me", Entry(13, "", 1, "c42")) },
			{ "SpellCasterAbilityEffectListener", Values(1, "$me", Entry(13, "5:0", 1, "u001")) },
			{ "UndeadHeroAbilityEffectListener", Values(1, "$me", Entry(16, "5:0", 1, "c41")) + ",{'type':'CardPlayedResult','values':{'cardId':'c41','tileId':'tile-5'}}" },
		};

		[Fact]
		public void EveryResultKindAndEveryAbilityEffectSentAsACheatPlaysToTheEndWithoutAnException()
		{
			using (GameHarness game = new GameHarness())
			{
				game.StartCasualMatch();
				IGameService gameService = GameHarness.Service<IGameService>();
				// Filled by the log handler, so a failing result shows up here instead of being
				// lost in the log; every wait also stops as soon as this list is non-empty.
				List<string> exceptions = new List<string>();
				Action<string, string, LogType> onLog = (message, stackTrace, type) =>
				{
					if (type == LogType.Exception)
					{
						exceptions.Add(message);
					}
				};
				// Names of every result type and every ability effect that played; the final
				// assertion compares this set with all result types and all effects.
				HashSet<string> played = new HashSet<string>();
				// Counts ResultQueueFinished results; a batch counts as done only once this has
				// risen past the value taken before sending it.
				int finished = 0;
				// Records the runtime type name, so subclasses are recorded under their own names
				// rather than as GameResult.
				gameService.GameResultQueue.AddResultListener<GameResult>(r => played.Add(r.GetType().Name));
				// Effects are recorded by the AbilityEffectType string, which the last send
				// compares with the effect asset's name.
				gameService.GameResultQueue.AddResultListener<GenericAbilityEffectResult>(r => played.Add(r.AbilityEffectType));
				gameService.GameResultQueue.AddResultListener<ResultQueueFinished>(r => finished++);
				// Sends one batch and waits up to 60 on the harness clock until done is true or an
				// exception was logged; the callers assert the returned value.
				Func<string, Func<bool>, bool> send = (batch, done) =>
				{
					// The backslashed quotes in the recruit entry become \" here, so they stay
					// quotes inside a JSON string value instead of ending it.
					string cheat = batch.Replace('\'', '"').Replace("$me", gameService.LocalPlayer.Id).Replace("$cpu", gameService.RemotePlayer.Id);
					GameHarness.Service<MultiplayerService>().SendCheatMessage(new MessageSendGameplayCheat(cheat, gameService.MatchState.MatchID));
					return game.RunUntil(() => exceptions.Count > 0 || done(), 60f);
				};
				// Each batch waits for the previous playback to end, then must raise the finished
				// count and empty the queue without logging an exception; the batch text is the
				// failure message.
				Action<string> play = batch =>
				{
					// A batch still playing (the match's first results) would otherwise count as this one's end.
					Assert.True(game.RunUntil(() => !gameService.GameResultQueue.IsPlaying), game.Screen());
					int before = finished;
					Assert.True(send(batch, () => finished > before && !gameService.GameResultQueue.IsPlaying), batch);
					Assert.Empty(exceptions);
				};

				// The server names the card whose ability acts, and the card's visuals name the effect that shows it. The game's
				// cards name a few of the effects, so each batch lends every card another one.
				List<CardVisualsDataItem> cards = Enum<CardVisualsDataItem>.Values.Where(c => c.AbilityEffectTypes != null && c.AbilityEffectTypes.Count > 0).ToList();
				// The card visuals are shared game data that the loops below overwrite, so each
				// card's first effect is kept here and put back in finally.
				List<AbilityEffectResultTask> ownEffects = cards.Select(c => c.AbilityEffectTypes[0]).ToList();
				// TestAbilityListener never calls back, so it comes last, after the game has ended.
				List<AbilityEffectResultTask> effects = Enum<AbilityEffectResultTask>.Values.OrderBy(e => e.name == "TestAbilityListener").ToList();
				// Subscribed only here and removed in finally, so exceptions from other tests are
				// never collected.
				Application.logMessageReceived += onLog;
				// The effects' animations run four times as fast.
				Time.timeScale = 4f;
				try
				{
					// The batches build on each other: pieces spawned in the first are attacked,
					// frozen and converted later, and the last one spawns what the lent effects
					// act on.
					foreach (string batch in Batches)
					{
						play(batch);
					}
					string screen = game.Screen();
					// ManaChangedResult in the fourth batch set the local mana to 5.
					Assert.Contains(Gameplay + "LocalMana/Label \"5\"", screen);
					// The local base's last strength change came from Attack("h3", "base-$me", 8,
					// 8, 0, 1), which left it at 1 after the earlier attack had set it to 9.
					Assert.Contains("Board/LocalBase/Offset/Label \"1\"", screen);
					// u5 was converted to $cpu in the third batch, and its last strength change
					// there was 5, so its visuals must show a TextMesh reading "5".
					Unit converted = ClientModel<Unit>.FromId("u5");
					Assert.Equal(gameService.RemotePlayer, converted.Controller);
					Assert.Contains(GameHarness.Service<VisualsManager>().GetUnitVisuals(converted).GetComponentsInChildren<TextMesh>(), t => t.text == "5");
					string[] hand = gameService.LocalPlayer.Hand.Select(c => c.Id).ToArray();
					// c0 was played and c3 removed. c1 was discarded and then returned, c20 was
					// drawn, and c41 and c42 came with the last batch.
					Assert.True(new[] { "c1", "c20", "c41", "c42" }.All(hand.Contains) && !hand.Contains("c0") && !hand.Contains("c3"), string.Join(",", hand));

					// Sends the effects in rounds of cards.Count, leaving out the last one. With 5
					// cards and 12 effects, the rounds start at 0, 5 and 10, and the third round
					// sends only effect 10.
					for (int first = 0; first < effects.Count - 1; first += cards.Count)
					{
						List<string> results = new List<string>();
						for (int i = 0; i < cards.Count && first + i < effects.Count - 1; i++)
						{
							// The card's name is its id in the result, so the server names this
							// card and the game looks up the lent effect through its visuals.
							cards[i].AbilityEffectTypes[0] = effects[first + i];
							results.Add(Effect(cards[i].name, effects[first + i].name));
						}
						play("[" + string.Join(",", results) + "]");
					}

					// Damage and destroy effects that hit the opponent's base (tile-1) show their icons at that base.
					string[] baseHits = { "GenericShapeDamageListener", "DestroyDamageBoltListener", "GenericDestroyBoltListener" };
					List<Vector3> icons = new List<Vector3>();
					for (int i = 0; i < baseHits.Length; i++)
					{
						cards[i].AbilityEffectTypes[0] = effects.First(e => e.name == baseHits[i]);
					}
					// Waits here so that icons from earlier playback are not counted in the
					// positions collected below.
					Assert.True(game.RunUntil(() => !gameService.GameResultQueue.IsPlaying));
					int beforeBaseHits = finished;
					// Every entry comes from tile-12 and hits tile-1 for 7. Icons are gathered on
					// every poll, because they exist only while the effects play.
					Assert.True(send("[" + string.Join(",", baseHits.Select((e, i) => "{'type':'AbilityActivatedResult','values':{'cardId':'" + cards[i].name + "'," + Values(1, "$me", Entry(12, "1:7")))) + "]", () =>
					{
						icons.AddRange(UnityEngine.Object.FindObjectsOfType<EffectIcon>().Select(icon => icon.transform.position));
						return finished > beforeBaseHits && !gameService.GameResultQueue.IsPlaying;
					}));
					Assert.Empty(exceptions);
					// Ensures the position check below is not passing over an empty list.
					Assert.NotEmpty(icons);
					// Every icon seen, in any poll, must stand exactly at the remote player's
					// base.
					Assert.All(icons, position => Assert.Equal(GameHarness.Service<AbilityEffectsService>().GetPlayerBasePosition(PlayerType.RemotePlayer), position));

					// The game is ended before the last effect is sent, as the comment on the
					// effect order requires.
					play("[{'type':'GameEndedResult','values':{'winningPlayerId':'$me'}}]");
					cards[0].AbilityEffectTypes[0] = effects[effects.Count - 1];
					// This effect never calls back, so the wait ends as soon as its result has
					// been played rather than on the queue finishing.
					Assert.True(send("[" + Effect(cards[0].name, effects[effects.Count - 1].name) + "]", () => played.Contains(effects[effects.Count - 1].name)));
					Assert.Empty(exceptions);
				}
				finally
				{
					// Runs even when an assertion fails, so the time scale, the log handler and
					// the cards' effects are back to normal for whatever runs next.
					Time.timeScale = 1f;
					Application.logMessageReceived -= onLog;
					for (int i = 0; i < cards.Count; i++)
					{
						cards[i].AbilityEffectTypes[0] = ownEffects[i];
					}
				}

				// Every type in GameResult's assembly that carries the serialized-type attribute;
				// a new result kind changes the count of 44 and must also be added to a batch.
				Type[] resultTypes = typeof(GameResult).Assembly.GetTypes().Where(t => t.GetCustomAttributes(typeof(GameResultTypeForSerializedTypeAttribute), false).Length > 0).ToArray();
				Assert.Equal(44, resultTypes.Length);
				// Lists the names that never played, so a failure shows exactly which result types
				// or effects were not covered.
				Assert.Empty(resultTypes.Select(t => t.Name).Concat(effects.Select(e => e.name)).Where(name => !played.Contains(name)));
			}
		}

		// A card's ability acting on the opponent's pieces on tile-8 and tile-10, from a unit, hero or building of the player,
		// unless its effect needs more (see EffectValues).
		private static string Effect(string cardId, string effect)
		{
			string values;
			if (!EffectValues.TryGetValue(effect, out values))
			{
				// Default source tiles are the player's pieces from the last batch: 13 for the
				// hero e3, 14 for the building e4, 12 for the unit e1. For example,
				// GenericShapeDamageListener comes from tile-12.
				values = Values(1, "$me", Entry(effect.Contains("Hero") ? 13 : effect.Contains("Building") ? 14 : 12, "8:1 10:1"));
			}
			// The values returned by Values close both the values object and this result.
			return "{'type':'AbilityActivatedResult','values':{'cardId':'" + cardId + "'," + values;
		}

		private static string Spawn(string kind, string id, string templateId, string playerId, int tile)
		{
			// The id key is the lower-cased kind plus "Id". For example, Spawn("Hero", "h1",
			// "h101", "$me", 13) gives a HeroSpawnedResult with 'heroId':'h1' on tile-13.
			return "{'type':'" + kind + "SpawnedResult','values':{'" + kind.ToLowerInvariant() + "Id':'" + id + "','templateId':'" + templateId + "','level':1,'playerId':'" + playerId + "','tileId':'tile-" + tile + "'}}";
		}

		private static string Destroyed(string id)
		{
			return "{'type':'TileObjectDestroyedResult','values':{'tileObjectId':'" + id + "'}}";
		}

		private static string Pushed(string id, int tile)
		{
			return "{'type':'TileObjectPushedResult','values':{'tileObjectId':'" + id + "','targetId':'tile-" + tile + "'}}";
		}

		private static string Drawn(string cardId, string templateId)
		{
			// Drawn cards always go to the local player.
			return "{'type':'CardDrawnResult','values':{'playerId':'$me','templateId':'" + templateId + "','cardId':'" + cardId + "','level':1}}";
		}

		private static string Attack(string attacker, string defender, int attackerDamage, int defenderDamage, int attackerStrength, int defenderStrength)
		{
			// Five results: the attack, damage to each side, and then each side's strength
			// afterwards. Attack("u1", "u2", 3, 3, 0, 1) leaves u1 at 0 and u2 at 1.
			return "{'type':'TileObjectAttackedResult','values':{'attackerId':'" + attacker + "','defenderId':'" + defender + "'}}," +
				"{'type':'TileObjectDamagedResult','values':{'tileObjectId':'" + attacker + "','amount':" + attackerDamage + "}}," +
				"{'type':'TileObjectDamagedResult','values':{'tileObjectId':'" + defender + "','amount':" + defenderDamage + "}}," +
				"{'type':'TileObjectStrengthChangedResult','values':{'tileObjectId':'" + attacker + "','strength':" + attackerStrength + "}}," +
				"{'type':'TileObjectStrengthChangedResult','values':{'tileObjectId':'" + defender + "','strength':" + defenderStrength + "}}";
		}

		// The values of an ability result after its card id (trigger 1 on play, 2 on combat, 3 on death), closing the result.
		private static string Values(int triggerType, string playerId, string entries)
		{
			// The closing "}}" ends the values object and the result that Effect opened before the
			// card id.
			return "'triggerType':" + triggerType + ",'playerId':'" + playerId + "','abilityEffectData':[" + entries + "]}}";
		}

		// An entry of an ability result: its source tile and the affected tiles as "tile:amount tile:amount".
		private static string Entry(int source, string affected, int genericAmount = 1, string genericValue = "")
		{
			// "8:1 10:1" becomes two items, tile-8 with amount 1 and tile-10 with amount 1; an
			// empty string gives an empty affectedTileData.
			IEnumerable<string> tiles = affected.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(t => "{'tileId':'tile-" + t.Split(':')[0] + "','amount':" + t.Split(':')[1] + "}");
			return "{'sourceTileIds':['tile-" + source + "'],'affectedTileData':[" + string.Join(",", tiles) + "],'genericAmount':" + genericAmount + ",'genericValue':'" + genericValue + "'}";
		}
	}
}
