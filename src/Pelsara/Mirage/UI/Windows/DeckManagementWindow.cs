/*
 * Lists every deck as a button in a fixed grid, with the create button after the decks and
 * placeholders filling the remaining slots. Choosing a deck stores its id as the selected deck and
 * opens the editor on it, and back opens the editor on the deck stored as selected. While the
 * window is shown, the grid is rebuilt whenever the deck manager reports changed deck data; the
 * subscription is added on show and removed on hide.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Pooling;
using UnityEngine;
using UnityEngine.UI;
using Window = Pelsara.Framework.UserInterface.Window;

namespace Pelsara.Mirage.UI.Windows
{
    public class DeckManagementWindow : Window,
        IOnWindowHide,
        IOnWindowShow,
        IOnWindowInitialized,
        IOnBackButtonPressed
    {
        [SerializeField] private LayoutGroup deckLayoutGroup;
        [SerializeField] private GameObject deckDisplayController;
        [SerializeField] private GameObject deckDisplayPlaceholder;
        [SerializeField] private Widgets.Buttons.TextButtonSubPrefab backButton;
        [SerializeField] private Button createDeckButton;

        private ServiceReference<IDeckManager> deckManager;
        private ServiceReference<IGameService> gameService;
        private ServiceReference<GameDataService> gameDataService;

        /// <summary>
        /// Number of slots in the grid, counting the deck buttons, the create button and the
        /// placeholders.
        /// </summary>
        [SerializeField] private int gridFields = 9;
        private List<GameObject> placeHolders = new List<GameObject>();

        public void OnWindowInitialized(Window window)
        {
            backButton.Instance.Button.onClick.AddListener(OnBackButtonClicked);
            createDeckButton.onClick.AddListener(OnCreateDeckButtonClicked);
        }

        private void OnBackButtonClicked()
        {
            // Back leads to the editor for the deck stored as selected.
            DeckEditWindow.Show(deckManager.Reference.GetDeck(gameDataService.Reference.SelectedDeckID));
        }

        private void OnCreateDeckButtonClicked()
        {
            windowService.Reference.Open(WindowID.DeckCreationWindow);
        }

        public void OnWindowShow()
        {
            Display();
            deckManager.Reference.OnDeckDataChanged += Display;
        }

        private void Display()
        {
            List<DeckTemplate> decks = deckManager.Reference.GetAllDecks();
            // Placeholders from the previous build go back to the pool first, so a rebuild doesn't
            // stack them.
            for (int i = placeHolders.Count - 1; i >= 0; i--)
            {
                SimplePool.Despawn(placeHolders[i]);
                placeHolders.RemoveAt(i);
            }

            deckLayoutGroup.Populate<DeckTemplate, DeckButtonVisualizer>(decks, deckDisplayController, OnDeckButtonCreated, true);
            // Moves the create button after the deck buttons that Populate has just laid out.
            createDeckButton.transform.SetAsLastSibling();
            // Starting at decks.Count + 1 leaves one slot for the create button: 3 decks with 9
            // fields give placeholders for indexes 4 to 8, five in all, making nine slots.
            for (int i = decks.Count + 1; i < gridFields; i++)
            {
                GameObject placeholder = SimplePool.Spawn(deckDisplayPlaceholder);
                placeholder.transform.SetParent(deckLayoutGroup.transform, false);
                placeHolders.Add(placeholder);
            }

            // Create shows only below 9 decks, a fixed count that is separate from gridFields.
            createDeckButton.gameObject.SetActive(decks.Count < 9);
        }

        private void OnDeckButtonCreated(DeckButtonVisualizer deckButtonDisplayController)
        {
            deckButtonDisplayController.OnDeckSelectedEvent += OnDeckButtonSelected;
        }

        private void OnDeckButtonSelected(DeckTemplate deck)
        {
            SelectDeck(deck);
            DeckEditWindow.Show(deck);
        }

        private void SelectDeck(DeckTemplate deck)
        {
            gameDataService.Reference.SelectedDeckID = deck.DeckId;
        }

        public void OnWindowHide()
        {
            deckManager.Reference.OnDeckDataChanged -= Display;
        }

        public void OnBackButtonPressed()
        {
            backButton.Instance.Button.onClick.Invoke();
        }
    }
}
