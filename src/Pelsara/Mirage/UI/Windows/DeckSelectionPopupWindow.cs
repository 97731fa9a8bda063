/*
 * A popup that lists every deck in a fixed grid and lets the player pick which one is selected.
 * Each show rebuilds the grid, plays an entry animation and marks the stored selection. Clicking a
 * deck button stores its id in the game data and closes the popup, while the collection button
 * opens the collection window instead.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Pooling;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
    public class DeckSelectionPopupWindow : Window, IOnWindowShow, IOnWindowInitialized
    {
        [SerializeField] private LayoutGroup deckLayoutGroup;
        [SerializeField] private GameObject deckDisplayController;
        [SerializeField] private GameObject deckDisplayPlaceholder;
        [SerializeField] private TextButtonSubPrefab collectionButton;

        private ServiceReference<IDeckManager> deckManager;
        private ServiceReference<IGameService> gameService;
        private ServiceReference<GameDataService> gameDataService;

        [SerializeField] private int gridFields = 9;
        private List<GameObject> placeHolders = new List<GameObject>();

        public void OnWindowInitialized(Window window)
        {
            collectionButton.Instance.Button.onClick.AddListener(OnCollectionButtonClick);
        }

        private void OnCollectionButtonClick()
        {
            windowService.Reference.Open(WindowID.CollectionWindow);
        }

        public void OnWindowShow()
        {
            Display();

            // The stored id may match no deck, in which case nothing is marked.
            DeckTemplate selectedDeck = deckManager.Reference.GetDeck(gameDataService.Reference.SelectedDeckID);
            if (selectedDeck != null)
            {
                SelectDeck(selectedDeck);
            }
        }

        private void Display()
        {
            // Returns the placeholders from the last show to the pool before building, so they
            // don't pile up.
            for (int i = placeHolders.Count - 1; i >= 0; i--)
            {
                SimplePool.Despawn(placeHolders[i]);
                placeHolders.RemoveAt(i);
            }

            List<DeckTemplate> decks = deckManager.Reference.GetAllDecks();
            deckLayoutGroup.Populate<DeckTemplate, DeckButtonVisualizer>(decks, deckDisplayController, OnDeckButtonCreated, true);
            // There is no create button here, so placeholders fill from decks.Count onward: 4
            // decks and 9 fields give 5 placeholders.
            for (int i = decks.Count; i < gridFields; i++)
            {
                GameObject placeholder = SimplePool.Spawn(deckDisplayPlaceholder);
                placeholder.transform.SetParent(deckLayoutGroup.transform, false);
                placeHolders.Add(placeholder);
            }

            RectTransform rt = GetComponent<RectTransform>();
            // Both tweens use From, so the window rises from 5 units below over 0.35 s and grows
            // from zero scale after a 0.1 s delay, ending where it was placed.
            rt.DOMove(transform.position + (Vector3.up * -5f), 0.35f).From();
            rt.DOScale(Vector2.zero, 0.25f).SetEase(Ease.OutBack).SetDelay(0.1f).From();
        }

        private void OnDeckButtonCreated(DeckButtonVisualizer deckButtonDisplayController)
        {
            deckButtonDisplayController.OnDeckSelectedEvent += OnDeckButtonSelected;
        }

        private void OnDeckButtonSelected(DeckTemplate deck)
        {
            // Stores the choice before closing, so whatever reads the selected deck id next sees
            // it.
            SelectDeck(deck);
            windowService.Reference.Close(ID);
        }

        private void SelectDeck(DeckTemplate deck)
        {
            gameDataService.Reference.SelectedDeckID = deck.DeckId;
            // SetSelected is called with no arguments on every child that has a
            // DeckButtonVisualizer; children without one are skipped.
            for (int i = 0; i < deckLayoutGroup.transform.childCount; i++)
            {
                DeckButtonVisualizer deckButton = deckLayoutGroup.transform.GetChild(i).GetComponent<DeckButtonVisualizer>();
                if (deckButton != null)
                {
                    deckButton.SetSelected();
                }
            }
        }
    }
}
