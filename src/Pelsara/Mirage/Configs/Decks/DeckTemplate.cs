/*
 * Mutable deck record: an id, a name, a kingdom and an ordered list of card ids that may contain
 * duplicates.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.UI.DeckVisualization;

namespace Pelsara.Mirage.Configs.Decks {
    public class DeckTemplate {
        string deckId;
        /// <summary>
        /// Default name: a fresh GUID with the dashes stripped, cut to its first 20 hex characters,
        /// so each new deck starts with a distinct random name.
        /// </summary>
        string name = Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 20);
        Kingdom kingdom;
        List<string> cardIds = new List<string>();

        public DeckTemplate() {}
        public string DeckId {
            get { return deckId; }
            set { deckId = value; }
        }
        public string Name {
            get { return name; }
            set { name = value; }
        }
        public Kingdom Kingdom {
            get { return kingdom; }
            set { kingdom = value; }
        }
        public List<string> CardIds {
            get { return cardIds; }
        }
        public int Count {
            get { return cardIds.Count; }
        }
        public void AddCard(string cardId) {
            cardIds.Add(cardId);
        }
        public void RemoveCard(string cardId) {
            // Removes only the first matching id; an absent id does nothing.
            cardIds.Remove(cardId);
        }
    }
}
