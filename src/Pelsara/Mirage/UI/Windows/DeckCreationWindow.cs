using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Configs.Decks;

namespace Pelsara.Mirage.UI.Windows
{
    /// <summary>
    /// Lets the player pick the kingdom of a new deck, then opens the deck editor on it
    /// </summary>
    public class DeckCreationWindow : Window
    {
        public void SetSelectedKingdom(Kingdom kingdom)
        {
            // Only the kingdom is set here; the deck editor fills in the cards and the name.
            var deck = new DeckTemplate();
            deck.Kingdom = kingdom;
            DeckEditWindow.Show(deck);
        }
    }
}
