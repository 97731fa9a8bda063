/*
 * Contract for the user's decks: loaded from startup data, read by id or as a list, and saved,
 * removed or created. Results come back through callbacks, and OnDeckDataChanged signals edits.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Multiplayer;

namespace Pelsara.Mirage.Client
{
	public interface IDeckManager
	{
		event Action OnDeckDataChanged;

		int DeckAmount { get; }

		void Initialize(ServerStartupData startupData);
		DeckTemplate GetDeck(string deckId);
		List<DeckTemplate> GetAllDecks();
		void SaveDeck(DeckTemplate deck, Action<string> onDeckSaved);
		void RemoveDeck(DeckTemplate deck);
		void CreateStarterDeck(Action<string> onDeckCreated, Action onDeckCreationFailed);
	}
}
