/*
 * Holds the user's decks in a list filled once from startup data, and keeps GameDataService's
 * selected deck id pointing at a listed deck. New decks are sent to the server and join the list
 * only when it replies with their id; decks that already have an id are sent as updates at once.
 * Removal and successful saves raise OnDeckDataChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.Multiplayer;
using UnityEngine;

namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// The user's decks: kept here as the startup data lists them, created, updated and deleted on the server.
	/// </summary>
	public class RemoteDeckManager : IDeckManager
	{
		public event Action OnDeckDataChanged;

		private bool initialized;
		private List<DeckTemplate> decks = new List<DeckTemplate>();

		private ServiceReference<MultiplayerService> multiplayerService;
		private ServiceReference<ICardCollectionManager> cardCollectionManager;
		private ServiceReference<GameDataService> gameDataService;

		public int DeckAmount
		{
			get { return decks.Count; }
		}

		public void Initialize(ServerStartupData startupData)
		{
			if (initialized)
			{
				Debug.LogWarning("The service was already initialized.");
				return;
			}
			decks.AddRange(startupData.UserDecks);
			// If the stored selection is empty or names no loaded deck, the first deck is
			// selected; with no decks it stays as it is.
			if (GetDeck(gameDataService.Reference.SelectedDeckID) == null && decks.Count > 0)
			{
				gameDataService.Reference.SelectedDeckID = decks[0].DeckId;
			}
			initialized = true;
		}

		public DeckTemplate GetDeck(string deckId)
		{
			if (string.IsNullOrEmpty(deckId))
			{
				return null;
			}
			return decks.Find(d => d.DeckId == deckId);
		}

		public List<DeckTemplate> GetAllDecks()
		{
			return new List<DeckTemplate>(decks);
		}

		public void SaveDeck(DeckTemplate deck, Action<string> onDeckSaved)
		{
			SaveDeck(deck, onDeckSaved, null);
		}

		public void RemoveDeck(DeckTemplate deck)
		{
			decks.Remove(deck);
			// A deck without an id was never created on the server, so only the local list
			// changes.
			if (!string.IsNullOrEmpty(deck.DeckId))
			{
				multiplayerService.Reference.SendDeckDelete(deck.DeckId);
			}
			if (gameDataService.Reference.SelectedDeckID == deck.DeckId)
			{
				// Removing the selected deck moves the selection to the first remaining deck, or
				// to null when none remain.
				gameDataService.Reference.SelectedDeckID = decks.Count > 0 ? decks[0].DeckId : null;
			}
			OnDeckDataChanged.Dispatch();
		}

		/// <summary>
		/// Makes a deck of the kingdom the user owns most cards of, fills it with that kingdom's and neutral cards
		/// (cheapest first), saves it and selects it.
		/// </summary>
		public void CreateStarterDeck(Action<string> onDeckCreated, Action onDeckCreationFailed)
		{
			int deckSize = GeneralConfig.GetDeckSize();
			CollectionCard[] cards = cardCollectionManager.Reference.GetAllCards();

			// Picks the non-neutral kingdom with the most owned cards, with ties going to the
			// kingdom seen first. With no such cards, FirstOrDefault yields Kingdom.Neutral, so
			// only neutral cards qualify.
			Kingdom kingdom = cards
				.Where(c => c.Kingdom != Kingdom.Neutral)
				.GroupBy(c => c.Kingdom)
				.OrderByDescending(g => g.Count())
				.Select(g => g.Key)
				.FirstOrDefault();

			// Example: deck size 3 with owned costs 2, 1, 4, 1 takes the cards costing 1, 1 and 2.
			List<string> cardIds = cards
				.Where(c => c.Kingdom == kingdom || c.Kingdom == Kingdom.Neutral)
				.OrderBy(c => c.ManaCost)
				.Take(deckSize)
				.Select(c => c.CardId)
				.ToList();

			// Too few qualifying cards fails without contacting the server.
			if (cardIds.Count < deckSize)
			{
				onDeckCreationFailed.Dispatch();
				return;
			}

			DeckTemplate deck = new DeckTemplate();
			deck.Kingdom = kingdom;
			deck.CardIds.AddRange(cardIds);

			SaveDeck(deck, deckId =>
			{
				gameDataService.Reference.SelectedDeckID = deckId;
				onDeckCreated.Dispatch(deckId);
			}, onDeckCreationFailed);
		}

		private void SaveDeck(DeckTemplate deck, Action<string> onDeckSaved, Action onDeckSaveFailed)
		{
			if (!string.IsNullOrEmpty(deck.DeckId))
			{
				multiplayerService.Reference.SendDeckUpdate(deck);
				OnDeckDataChanged.Dispatch();
				onDeckSaved.Dispatch(deck.DeckId);
				return;
			}

			// The reply listener is in place before the create request is sent.
			multiplayerService.Reference.ListenOnce<DeckCreateListener, string>(deckId =>
			{
				deck.DeckId = deckId;
				// The Contains check keeps a deck that is saved twice from being listed twice.
				if (!decks.Contains(deck))
				{
					decks.Add(deck);
				}
				OnDeckDataChanged.Dispatch();
				onDeckSaved.Dispatch(deckId);
			}, (errorCode, errorMessage) => onDeckSaveFailed.Dispatch());
			multiplayerService.Reference.SendDeckCreate(deck);
		}
	}
}
