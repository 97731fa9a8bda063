/*
 * Client model of one match participant: mana, max mana, rank, trophies, board direction and hand.
 * Its constructor subscribes to the game service's result queue, so mana and hand change only as
 * mana and card results arrive. Each listener is gated by a validator that matches this player as
 * the result's player or as the card's owner. The game service must therefore already expose its
 * GameResultQueue when a Player is built.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Multiplayer;
using UnityEngine;

namespace Pelsara.Mirage.Client
{
	public class Player : ClientModel<Player>
	{
		private int currentMana;
		private int maxMana;
		private int rank;
		private int trophies;
		private IntVector2 direction;
		private List<Card> hand = new List<Card>();

		private ServiceReference<IGameService> gameService;
		private ServiceReference<UserDataService> userDataService;

		public Player(string id, string name, int currentMana, int maxMana, int rank, Color color) : base(id)
		{
			this.currentMana = currentMana;
			this.maxMana = maxMana;
			this.rank = rank;

			// Trophies are known only for the logged-in user; any other player keeps 0.
			UserData userData = userDataService.Reference.UserData;
			if (userData != null && userData.UserID == id)
			{
				trophies = userData.TrophyCount;
			}

			var gameResultQueue = gameService.Reference.GameResultQueue;
			gameResultQueue.AddResultListener<ManaChanged>(new InstantResultHandler<ManaChanged>(this.OnManaChanged), new ResultValidator<ManaChanged>(this.IsPlayerMe));
			gameResultQueue.AddResultListener<MaxManaChanged>(new InstantResultHandler<MaxManaChanged>(this.OnMaxManaChanged), new ResultValidator<MaxManaChanged>(this.IsPlayerMe));
			// Drawn and returned cards both go into the hand, and played, discarded or removed
			// cards all leave it.
			gameResultQueue.AddResultListener<CardDrawn>(new InstantResultHandler<CardDrawn>(this.OnCardAdded), new ResultValidator<CardDrawn>(this.IsOwnedByMe));
			gameResultQueue.AddResultListener<CardReturned>(new InstantResultHandler<CardReturned>(this.OnCardAdded), new ResultValidator<CardReturned>(this.IsOwnedByMe));
			gameResultQueue.AddResultListener<CardPlayed>(new InstantResultHandler<CardPlayed>(this.OnCardRemoved), new ResultValidator<CardPlayed>(this.IsOwnedByMe));
			gameResultQueue.AddResultListener<CardDiscarded>(new InstantResultHandler<CardDiscarded>(this.OnCardRemoved), new ResultValidator<CardDiscarded>(this.IsOwnedByMe));
			gameResultQueue.AddResultListener<CardRemoved>(new InstantResultHandler<CardRemoved>(this.OnCardRemoved), new ResultValidator<CardRemoved>(this.IsOwnedByMe));
		}

		public int CurrentMana
		{
			get { return currentMana; }
		}

		public int MaxMana
		{
			get { return maxMana; }
		}

		public int Rank
		{
			get { return rank; }
		}

		/// <summary>
		/// The trophies the player had when the match started, as far as this client knows them: its own user's.
		/// </summary>
		public int Trophies
		{
			get { return trophies; }
		}

		/// <summary>
		/// The board direction in which this player's pieces advance.
		/// </summary>
		public IntVector2 Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		public List<Card> Hand
		{
			get { return hand; }
		}

		public PlayerType GetPlayerType()
		{
			IGameService service = gameService.Reference;
			// Without a match state the player is neither local nor remote.
			if (service.MatchState == null)
			{
				return PlayerType.None;
			}
			return this == service.LocalPlayer ? PlayerType.LocalPlayer : PlayerType.RemotePlayer;
		}

		public void RecycleCard(Card card)
		{
			// Only edits the local hand list.
			hand.Remove(card);
		}

		private void OnManaChanged(ManaChanged gameResult)
		{
			currentMana = gameResult.NewValue;
		}

		private void OnMaxManaChanged(MaxManaChanged gameResult)
		{
			maxMana = gameResult.NewValue;
		}

		private void OnCardAdded(ICardResult gameResult)
		{
			// Skips null cards and cards already held, so a card reported twice is added once.
			if (gameResult.Card != null && !hand.Contains(gameResult.Card))
			{
				hand.Add(gameResult.Card);
			}
		}

		private void OnCardRemoved(ICardResult gameResult)
		{
			// Removing a card that is not in the hand leaves the list unchanged.
			hand.Remove(gameResult.Card);
		}

		private bool IsPlayerMe(IPlayerResult gameResult)
		{
			// Compares by reference, so only this exact instance matches.
			return gameResult.Player == this;
		}

		private bool IsOwnedByMe(ICardResult gameResult)
		{
			return gameResult.Owner == this;
		}
	}
}
