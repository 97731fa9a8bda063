/*
 * Contract for the running match. It raises events as the match is initialized, loaded and
 * terminated, and when the local player ends a turn. It exposes the result queue, board, allowed
 * moves and players, and starts matches. Playing, recycling, ending the turn and forfeiting return
 * promises that settle later.
 */
using System;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Multiplayer;
using Promises;

namespace Pelsara.Mirage.Client
{
	public interface IGameService
	{
		event Action OnGameInitializedEvent;
		event Action OnGameLoadedEvent;
		event Action OnGameTerminatedEvent;
		event Action OnLocalPlayerEndTurnEvent;

		GameResultQueue GameResultQueue { get; }
		GameBoard GameBoard { get; }
		Options Options { get; }
		MatchState MatchState { get; set; }

		Player LocalPlayer { get; }
		Player RemotePlayer { get; }
		Player BottomPlayer { get; }
		Player TopPlayer { get; }
		Player ActivePlayer { get; }

		Player GetPlayer(PlayerType playerType);

		void StartSingleplayer();
		void StartGame(MatchStartData matchStartData);

		IPromise PlayCard(Card card, Tile tile);
		IPromise RecycleCard(Card card);
		IPromise EndTurn();
		IPromise ForfeitGame();
	}
}
