using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.External;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Promises;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	/// <summary>
	/// A MATCH_RESULT from the wire to the models: decoding, the queue's order and the models' own listeners.
	/// </summary>
	public class ResultPipelineTests : IDisposable
	{
		private readonly IGameService previousGameService = ServiceLocator.Instance.GetService<IGameService>();
		private readonly UserDataService previousUserDataService = ServiceLocator.Instance.GetService<UserDataService>();
		private readonly ICardConfigManager previousCardConfigManager = ServiceLocator.Instance.GetService<ICardConfigManager>();

		private readonly GameResultQueue queue = new GameResultQueue();
		private readonly Player alice;
		private readonly Player bob;
		private readonly Tile[] tiles = new Tile[3];

		public ResultPipelineTests()
		{
			ClientModel.ClearAll();
			RemoteCardConfigManager cardConfigManager = new RemoteCardConfigManager();
			cardConfigManager.AddCardTemplate(new UnitCardTemplate("knight", true, "Knight", Rarity.Common, Kingdom.Ironclad, new List<UnitType>(), 2, 1, new List<CardLevel> { new UnitLevel(null, 3) }, null));
			ServiceLocator.Instance.RegisterInstance<ICardConfigManager>(cardConfigManager);
			ServiceLocator.Instance.RegisterInstance<UserDataService>(new UserDataService());
			ServiceLocator.Instance.RegisterInstance<IGameService>(new MatchService(queue));

			alice = new Player("alice", "Alice", 3, 3, 0, Color.white);
			bob = new Player("bob", "Bob", 3, 3, 0, Color.white);
			for (int i = 0; i < tiles.Length; i++)
			{
				tiles[i] = new Tile("t" + i, new IntVector2(0, i));
			}
		}

		public void Dispose()
		{
			queue.Clear();
			ClientModel.ClearAll();
			Restore(previousGameService);
			Restore(previousUserDataService);
			Restore(previousCardConfigManager);
		}

		[Fact]
		public void MatchResultDecodesTypesCompositesAndUnknownTypesInOrder()
		{
			List<GameResult> results = Receive(
				Result("UnitSpawnedResult", "\"unitId\":\"u1\",\"templateId\":\"knight\",\"level\":1,\"playerId\":\"alice\",\"tileId\":\"t0\""),
				"{\"type\":\"CompositeResult\",\"values\":{\"gameResults\":{\"data\":[" +
					Result("TileObjectAdvancedResult", "\"tileObjectId\":\"u1\",\"targetId\":\"t1\"") + "," +
					Result("ManaChangedResult", "\"newValue\":4,\"playerId\":\"bob\",\"extra\":true") + "]}}}",
				Result("ManaChangedResult", "\"playerId\":\"alice\",\"newValue\":\"four\""),
				Result("MeteorShowerResult", "\"tileId\":\"t2\""));

			Assert.Equal(new[] { typeof(UnitSpawned), typeof(CompositeGameResult), typeof(UnknownResult) }, results.ConvertAll(r => r.GetType()));

			UnitSpawned spawned = (UnitSpawned)results[0];
			Assert.Same(tiles[0], spawned.Tile);
			Assert.Same(alice, spawned.Unit.Controller);
			Assert.Equal(3, spawned.Unit.Strength);

			List<GameResult> children = ((CompositeGameResult)results[1]).GameResults;
			Assert.Equal(2, children.Count);
			TileObjectAdvanced advanced = Assert.IsType<TileObjectAdvanced>(children[0]);
			Assert.Same(spawned.Unit, advanced.TileObject);
			Assert.Same(tiles[1], advanced.Tile);
			ManaChanged manaChanged = Assert.IsType<ManaChanged>(children[1]);
			Assert.Same(bob, manaChanged.Player);
			Assert.Equal(4, manaChanged.NewValue);
		}

		[Fact]
		public void EachResultRunsItsInstantHandlersThenItsAsyncHandlersOneAtATime()
		{
			List<string> log = new List<string>();
			List<Action> pending = new List<Action>();
			queue.AddResultListener<ManaChanged>((result, onFinished) =>
			{
				log.Add("first " + result.Player.Id + " alice:" + alice.CurrentMana + " bob:" + bob.CurrentMana);
				pending.Add(onFinished);
			});
			queue.AddResultListener<ManaChanged>((result, onFinished) =>
			{
				log.Add("second " + result.Player.Id);
				pending.Add(onFinished);
			});

			queue.Play(new List<GameResult> { new ManaChanged("alice", 5), new ManaChanged("bob", 7) }, false);

			Assert.Equal(new[] { "first alice alice:5 bob:3" }, log);
			pending[0]();
			pending[0]();
			Assert.Equal(new[] { "first alice alice:5 bob:3", "second alice" }, log);
			Assert.Equal(3, bob.CurrentMana);

			pending[1]();
			Assert.Equal(new[] { "first alice alice:5 bob:3", "second alice", "first bob alice:5 bob:7" }, log);
			pending[2]();
			pending[3]();
			Assert.Equal(4, log.Count);
			Assert.False(queue.IsPlaying);
		}

		[Fact]
		public void BatchesAreWrappedInQueueStartedAndFinishedAndABatchArrivingMidwayJoinsTheRunningOne()
		{
			List<string> log = new List<string>();
			Action finishTurn = null;
			InstantResultHandler<ResultQueueFinished> once = null;
			once = result =>
			{
				log.Add("once");
				queue.RemoveResultListener(once);
			};
			queue.AddResultListener<ResultQueueStarted>(result => log.Add("started playing:" + queue.IsPlaying));
			queue.AddResultListener(once, result => true);
			queue.AddResultListener<ResultQueueFinished>(result => log.Add("finished playing:" + queue.IsPlaying));
			queue.AddResultListener<TurnStarted>((result, onFinished) =>
			{
				log.Add("turn " + result.Player.Id);
				finishTurn = onFinished;
			});

			queue.Play(new List<GameResult> { new TurnStarted("alice") }, false);
			queue.Play(new List<GameResult> { new TurnStarted("bob") }, false);
			Assert.Equal(new[] { "started playing:True", "turn alice" }, log);

			finishTurn();
			finishTurn();
			Assert.Equal(new[] { "started playing:True", "turn alice", "turn bob", "once", "finished playing:False" }, log);

			log.Clear();
			queue.Play(new List<GameResult>(), false);
			Assert.Equal(new[] { "started playing:True", "finished playing:False" }, log);
		}

		[Fact]
		public void ClearDropsTheListenersAndResultsOfTheEndedMatchAndIgnoresItsLateCallbacks()
		{
			Action finishEndedMatch = null;
			queue.AddResultListener<ManaChanged>((result, onFinished) => finishEndedMatch = onFinished);
			queue.Play(new List<GameResult> { new ManaChanged("alice", 5), new ManaChanged("bob", 7) }, false);
			queue.Clear();

			List<string> log = new List<string>();
			queue.AddResultListener<ResultQueueStarted>(result => log.Add("started"));
			queue.AddResultListener<ManaChanged>(result => log.Add("mana " + result.Player.Id));
			queue.AddResultListener<TurnStarted>((result, onFinished) => log.Add("turn"));
			queue.Play(new List<GameResult> { new ManaChanged("alice", 9), new TurnStarted("alice") }, false);
			finishEndedMatch();

			Assert.Equal(new[] { "started", "mana alice", "turn" }, log);
			Assert.Equal(5, alice.CurrentMana);
			Assert.True(queue.IsPlaying);
		}

		[Fact]
		public void PlayedResultsMoveTheSpawnedUnitAcrossTheTilesAndOnlyTouchTheirOwnModels()
		{
			queue.Play(Receive(Result("UnitSpawnedResult", "\"unitId\":\"u1\",\"templateId\":\"knight\",\"level\":1,\"playerId\":\"alice\",\"tileId\":\"t0\"")), false);

			Unit unit = ClientModel<Unit>.FromId("u1");
			Assert.Same(unit, tiles[0].Unit);
			Assert.Null(tiles[1].TileObject);
			Assert.Same(tiles[0], unit.LastTile);

			queue.Play(Receive(
				"{\"type\":\"CompositeResult\",\"values\":{\"gameResults\":{\"data\":[" +
					Result("TileObjectAdvancedResult", "\"tileObjectId\":\"u1\",\"targetId\":\"t1\"") + "," +
					Result("TileObjectStrengthChangedResult", "\"tileObjectId\":\"u1\",\"strength\":5") + "]}}}",
				Result("ManaChangedResult", "\"playerId\":\"bob\",\"newValue\":1")), false);

			Assert.Null(tiles[0].TileObject);
			Assert.Same(unit, tiles[1].Unit);
			Assert.Null(tiles[2].TileObject);
			Assert.Same(tiles[1], unit.LastTile);
			Assert.Equal(5, unit.Strength);
			Assert.Equal(1, bob.CurrentMana);
			Assert.Equal(3, alice.CurrentMana);
		}

		private static string Result(string type, string values)
		{
			return "{\"type\":\"" + type + "\",\"values\":{" + values + "}}";
		}

		private static List<GameResult> Receive(params string[] results)
		{
			MessageReceiveMatchResult message = null;
			Assert.True(JsonWrapperExt.FromJson("{\"gameResults\":{\"data\":[" + string.Join(",", results) + "]}}", ref message));

			MatchResultData matchResultData = null;
			MatchResultListener listener = new MatchResultListener();
			listener.AddCallback(data => matchResultData = data);
			listener.Invoke(message);
			return matchResultData.GameResults;
		}

		private static void Restore<T>(T previous) where T : class
		{
			if (previous == null)
			{
				ServiceLocator.Instance.Remove<T>();
				return;
			}
			ServiceLocator.Instance.RegisterInstance<T>(previous);
		}

		private class MatchService : IGameService
		{
			private GameResultQueue gameResultQueue;

			public MatchService(GameResultQueue gameResultQueue)
			{
				this.gameResultQueue = gameResultQueue;
			}

			public event Action OnGameInitializedEvent { add { } remove { } }
			public event Action OnGameLoadedEvent { add { } remove { } }
			public event Action OnGameTerminatedEvent { add { } remove { } }
			public event Action OnLocalPlayerEndTurnEvent { add { } remove { } }

			public GameResultQueue GameResultQueue { get { return gameResultQueue; } }
			public GameBoard GameBoard { get { return null; } }
			public Options Options { get { return null; } }
			public MatchState MatchState { get; set; }

			public Player LocalPlayer { get { return null; } }
			public Player RemotePlayer { get { return null; } }
			public Player BottomPlayer { get { return null; } }
			public Player TopPlayer { get { return null; } }
			public Player ActivePlayer { get { return null; } }

			public Player GetPlayer(PlayerType playerType) { return null; }

			public void StartSingleplayer() { throw new NotSupportedException(); }
			public void StartGame(MatchStartData matchStartData) { throw new NotSupportedException(); }

			public IPromise PlayCard(Card card, Tile tile) { throw new NotSupportedException(); }
			public IPromise RecycleCard(Card card) { throw new NotSupportedException(); }
			public IPromise EndTurn() { throw new NotSupportedException(); }
			public IPromise ForfeitGame() { throw new NotSupportedException(); }
		}
	}
}
