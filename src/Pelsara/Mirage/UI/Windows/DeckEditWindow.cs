/*
 * Lets the player edit one deck by dragging cards between a collection panel in the upper part of
 * the screen and a deck panel below it, then saves or discards the edits on leaving. Show or
 * OnWindowShow picks the deck and takes a snapshot of its card ids, and renames and card moves
 * then change the DeckTemplate in place. A drag starts on a collection card, which is copied and
 * handed to the drag pointer. The pointer's drag and drop events come back here, where the drop's
 * screen height and whether the deck already holds the card choose one of four outcomes. Leaving
 * through the buttons, through the back button or when the main menu is shown runs
 * SaveAndSwitchWindow. It compares the deck with the snapshot and then either just switches, asks
 * to discard a deck of the wrong size, or saves and clears selectedDeck so the next show loads the
 * selected deck again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.UI.Windows.Collection;
using Pelsara.Mirage.UI.Windows.Gameplay;
using Pelsara.Pooling;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Window = Pelsara.Framework.UserInterface.Window;

namespace Pelsara.Mirage.UI.Windows
{
    public class DeckEditWindow : Window,
        IOnWindowFocus,
        IOnWindowHide,
        IOnWindowShow,
        IOnWindowInitialized,
        IOnBackButtonPressed
    {
        // View References ////////////////////////////////////////////////

        [SerializeField] private DeckEditCollectionPanel cardsPanel;
        [SerializeField] private ConstructDeckPanel constructDeckPanel;

        [SerializeField] private DeckEditDragPointer pointer;

        [SerializeField] private DeckEditHighlight collectionDropHighLight;
        [SerializeField] private DeckEditHighlight deckDropHighLight;

        [SerializeField] private TextButtonSubPrefab cancelButton;
        [SerializeField] private Button selectDeckButton;
        [SerializeField] private Button createDeckButton;
        [SerializeField] private TextButtonSubPrefab collectionButton;

        [SerializeField] private TMP_InputField nameField;
        [SerializeField] private GameObject saveOverlay;

        [SerializeField] private AudioGroup dropConfirmAudio;
        [SerializeField] private AudioGroup dropFailedAudio;

        // Other ////////////////////////////////////////////////

        private ServiceReference<VisualsManager> visualsManager;
        private ServiceReference<IDeckManager> deckManager;
        private ServiceReference<GameDataService> gameData;
        private ServiceReference<ILocalizationService> localization;

        /// <summary>
        /// Fraction of screen height that splits the two drop zones: a pointer whose height divided
        /// by the screen height is above this value is over the collection, and anything at or
        /// below it is over the deck.
        /// </summary>
        [SerializeField] private float deckCollectionBorder = .4f;

        /// <summary>
        /// The deck being edited, changed in place; it is null before the first show and after a
        /// successful save, which makes OnWindowShow load it again from the selected deck id.
        /// </summary>
        private DeckTemplate selectedDeck;

        /// <summary>
        /// Name the deck had before the latest accepted rename; empty means there has been no
        /// rename since the deck was chosen, and this is the name a discard restores.
        /// </summary>
        private string oldDeckName = string.Empty;
        /// <summary>
        /// Copy of the card ids taken when the deck was chosen; DeckChanged compares against it,
        /// and it is restored when a deck of the wrong size is discarded.
        /// </summary>
        private List<string> cardIdsForChangeCheck;

        private Canvas rootCanvas;

        public DeckEditCollectionPanel CardsPanel => cardsPanel;
        public DeckEditDragPointer Pointer => pointer;
        public DeckTemplate SelectedDeck => selectedDeck;

        /// <summary>
        /// Full once the deck holds at least the configured deck size; on a full deck every drop of
        /// a collection card becomes a return.
        /// </summary>
        public bool IsFull => selectedDeck.Count >= GeneralConfig.GetDeckSize();

        /// <summary>
        /// Points the window at the given deck and resets the change baseline before opening, so
        /// OnWindowShow skips loading from the selected deck id.
        /// </summary>
        public static void Show(DeckTemplate deckTemplate)
        {
            var window = new ServiceReference<IWindowService>();
            var deckManagerWindow = window.Reference.GetWindow<DeckEditWindow>();
            deckManagerWindow.selectedDeck = deckTemplate;
            // A separate list, so later edits to the deck's CardIds don't change the snapshot.
            deckManagerWindow.cardIdsForChangeCheck = new List<string>(deckTemplate.CardIds);
            deckManagerWindow.oldDeckName = string.Empty;
            deckManagerWindow.Open();
        }

        public void OnWindowInitialized(Window window)
        {
            constructDeckPanel.Initialize(this);

            cancelButton.Instance.Button.onClick.AddListener(OnCancelButtonClicked);
            collectionButton.Instance.Button.onClick.AddListener(OnCollectionClicked);

            selectDeckButton.onClick.AddListener(OnSelectDeckButtonClicked);
            createDeckButton.onClick.AddListener(OnCreateDeckButtonClicked);

            nameField.onEndEdit.AddListener(UpdateDeckName);

            // Card displays report when they are created and removed so their events can be wired
            // and unwired; the pointer reports drags and drops.
            cardsPanel.OnCardDisplayCreatedEvent += OnCardDisplayCreatedEvent;
            cardsPanel.OnCardDisplayRemovedEvent += OnCardDisplayRemoveEvent;
            pointer.OnCardDrag += OnCardDrag;
            pointer.OnCardDragEnd += OnCardDrop;

            // Walks up to the top-level canvas above this window.
            rootCanvas = GetComponentInParent<Canvas>();
            rootCanvas = rootCanvas.rootCanvas;

            // Listens to every window that is shown, not only this one, for the handling in
            // OnShowWindowEvent.
            windowService.Reference.OnShowWindowEvent += OnShowWindowEvent;
        }

        // Event handlers ////////////////////////////////////////////////

        private void OnShowWindowEvent(IWindow window)
        {
            // Any other window except the card info popup clears the collection panel; the card
            // info popup is opened from a collection card click here, so the panel is kept for
            // that case.
            if (window.ID != WindowID.CardInfoWindow && window.ID != ID)
            {
                cardsPanel.Reset();
            }

            // Whenever the main menu is shown, by any route, the save-or-discard check for the
            // current deck still runs.
            if (window.ID == WindowID.MainMenuWindow)
            {
                SaveAndSwitchWindow(window.ID);
            }
        }

        public void OnWindowShow()
        {
            // Null after a save or on a first open without Show, so the deck comes from the stored
            // selection.
            if (selectedDeck == null)
            {
                var deckId = gameData.Reference.SelectedDeckID;

                // The "no-deck" id opens the deck management window and stops here without filling
                // the view.
                if (deckId == "no-deck")
                {
                    windowService.Reference.Open(WindowID.DeckManagementWindow);
                    return;
                }

                selectedDeck = deckManager.Reference.GetDeck(deckId);
                cardIdsForChangeCheck = new List<string>(selectedDeck.CardIds);
                oldDeckName = string.Empty;
            }

            nameField.text = selectedDeck.Name;

            // True when there are several decks or the only deck isn't the one being edited; then
            // the select button shows, and otherwise the create button takes its place. With one
            // deck that is also the edited deck, only create shows.
            var singleDeckSelected = deckManager.Reference.DeckAmount > 1 ||
                                     deckManager.Reference.GetAllDecks()[0] != selectedDeck;

            selectDeckButton.gameObject.SetActive(singleDeckSelected);
            createDeckButton.gameObject.SetActive(!singleDeckSelected);

            // The collection panel gets the deck's kingdom before the deck panel is drawn.
            cardsPanel.Kingdom = selectedDeck.Kingdom;
            constructDeckPanel.Display(selectedDeck);

            // Hides the overlay that an earlier save left on.
            saveOverlay.SetActive(false);
        }

        /// <summary>
        /// Leaves for the given window, saving only a deck that has changed and holds exactly the
        /// configured number of cards.
        /// </summary>
        private void SaveAndSwitchWindow(WindowID to)
        {
            // A deck that is unchanged or null has nothing to save, so the window switches
            // straight away.
            if (!DeckChanged())
            {
                windowService.Reference.Open(to);
                return;
            }

            // A changed deck that isn't exactly the configured size can't be saved; for example,
            // 28 cards against a size of 30 leads to this popup. Cancelling reopens this window
            // with the edits kept.
            if (selectedDeck.Count != GeneralConfig.GetDeckSize())
            {
                // Open confirmation window
                InfoPopupWindow.ShowConfirmOrCancel(
                    "Unable to save",
                    localization.Reference.GetString("editdeck_cantsave"),
                    () =>
                    {
                        // Confirming discards the edits: the card list goes back to the snapshot,
                        // the name goes back to oldDeckName if there was a rename, and then the
                        // target window opens.
                        selectedDeck.CardIds.Clear();
                        selectedDeck.CardIds.AddRange(cardIdsForChangeCheck);

                        if (!string.IsNullOrEmpty(oldDeckName))
                        {
                            selectedDeck.Name = oldDeckName;
                        }

                        windowService.Reference.Open(to);
                    },
                    () => { windowService.Reference.Open(this); }
                );

                return;
            }

            // Covers the window while the save runs; OnWindowShow hides it again.
            saveOverlay.SetActive(true);

            // The callback receives the saved deck's id, stores it as the selection, opens the
            // target and clears selectedDeck so the next show loads the deck again from that id.
            deckManager.Reference.SaveDeck(selectedDeck, (id) =>
            {
                gameData.Reference.SelectedDeckID = id;

                windowService.Reference.Open(to);
                selectedDeck = null;
            });
        }

        private void OnSelectDeckButtonClicked()
        {
            SaveAndSwitchWindow(WindowID.DeckManagementWindow);
        }

        private void OnCreateDeckButtonClicked()
        {
            SaveAndSwitchWindow(WindowID.DeckCreationWindow);
        }

        private void OnCollectionClicked()
        {
            windowService.Reference.Open(WindowID.CollectionWindow);
        }

        private void UpdateDeckName(string name)
        {
            // An empty name, or the same name, is rejected and the field is reset to the deck's
            // name, so no empty name gets set here.
            if (name == selectedDeck.Name || string.IsNullOrEmpty(name))
            {
                nameField.text = selectedDeck.Name;
                return;
            }

            // Records the name being replaced so that DeckChanged sees the rename and a discard
            // can restore it.
            oldDeckName = selectedDeck.Name;
            selectedDeck.Name = nameField.text;
        }

        /// <summary>
        /// Deletes the edited deck and moves to deck management without running the change check.
        /// </summary>
        private void RemoveDeck()
        {
            deckManager.Reference.RemoveDeck(selectedDeck);
            windowService.Reference.Open(WindowID.DeckManagementWindow);
        }

        // Cards ///////////////////////////////////////
        private void OnCardDisplayCreatedEvent(DeckEditCollectionCard deckCollectionCard)
        {
            // Each collection card display the panel creates gets the deck and is wired for clicks
            // and drags; the removal handler unwires it, so a display taken out of the panel stops
            // calling into this window.
            deckCollectionCard.SetDeck(selectedDeck);
            deckCollectionCard.OnCardClickedEvent += OnCollectionCardClicked;
            deckCollectionCard.OnBeginDragDownEvent += OnCollectionCardDragDown;
        }

        private void OnCollectionCardClicked(CollectionCard card)
        {
            CardInfoWindow.Show(card);
        }

        private void OnCardDisplayRemoveEvent(DeckEditCollectionCard deckCollectionCard)
        {
            deckCollectionCard.OnCardClickedEvent -= OnCollectionCardClicked;
            deckCollectionCard.OnBeginDragDownEvent -= OnCollectionCardDragDown;
        }

        private void OnCollectionCardDragDown(CardVisuals visuals, PointerEventData eventData)
        {
            // Drags a copy and leaves the collection card in place; making the copy the event's
            // pointerDrag sends the rest of the drag's events to it once the pointer takes over.
            var copyCardVisuals = visuals.Duplicate();
            eventData.pointerDrag = copyCardVisuals.gameObject;
            pointer.StartDrag(copyCardVisuals, eventData);
        }

        private void OnCardDrag(PointerEventData eventData, CardVisuals visuals)
        {
            // Lights the zone the card would land in, using the same screen-height split as the
            // drop.
            if (PointerOverCollection(eventData))
            {
                collectionDropHighLight.Enable();
                deckDropHighLight.Disable();
            }
            else
            {
                collectionDropHighLight.Disable();
                deckDropHighLight.Enable();
            }
        }

        private void OnCardDrop(PointerEventData eventData, CardVisuals visuals)
        {
            // Dragged items are cast to CollectionCard; an item of any other type throws
            // InvalidCastException.
            var collectionCard = (CollectionCard)visuals.Item;

            // A card counts as coming from the deck whenever the deck already holds its id, no
            // matter which panel it was dragged from.
            var fromDeck = selectedDeck.CardIds.Contains(collectionCard.CardTemplate.Id);
            var toCollection = PointerOverCollection(eventData);
            // A deck card over the collection is removed, and a deck card anywhere else snaps
            // back. A collection card over the collection, or any collection card while the deck
            // is full, is returned. Otherwise the card joins the deck.
            if (fromDeck && toCollection)
            {
                DropDeckCardInCollection(collectionCard, visuals);
            }
            else if (fromDeck)
            {
                DropDeckCardBack();
            }
            else if (toCollection || IsFull)
            {
                DropCollectionCardBack(collectionCard, visuals);
            }
            else
            {
                DropCollectionCardInDeck(collectionCard, visuals);
            }

            // Both highlights go off whatever the outcome.
            collectionDropHighLight.Disable();
            deckDropHighLight.Disable();
        }

        private void DropDeckCardInCollection(CollectionCard collectionCard, CardVisuals visuals)
        {
            if (dropConfirmAudio != null)
            {
                dropConfirmAudio.PlayRandom();
            }

            RemoveCardFromDeck(collectionCard.CardTemplate.Id);

            // When the panel has a display for this card, the copy is handed back to it. Otherwise
            // the copy shrinks to 0.4 scale over 0.2 s and is released to the visuals manager once
            // the same 0.2 s have passed.
            var collectionCardDisplayController = cardsPanel.GetVisualizer(collectionCard);
            if (collectionCardDisplayController != null)
            {
                collectionCardDisplayController.ReturnCard(visuals);
            }
            else
            {
                var scale = Vector3.one * .4f;
                visuals.AnimateTo(.2f, null, null, scale, false, CardVisuals.Size.None, 0, Ease.OutQuad);

                Routine.WaitForSeconds(.2f, () => { visualsManager.Reference.ReleaseCardVisuals(visuals); });
            }
        }

        private void DropDeckCardBack()
        {
            if (dropFailedAudio != null)
            {
                dropFailedAudio.PlayRandom();
            }

            // Hands the return to the deck panel; the dragged copy isn't touched here.
            constructDeckPanel.ReturnDraggedCard();
        }

        private void DropCollectionCardBack(CollectionCard collectionCard, CardVisuals visuals)
        {
            if (dropFailedAudio != null)
            {
                dropFailedAudio.PlayRandom();
            }

            // Expects the collection panel to hold a display for this card, since the copy is
            // handed straight back to it.
            var collectionCardDisplayController = cardsPanel.GetVisualizer(collectionCard);
            collectionCardDisplayController.ReturnCard(visuals);
        }

        private void DropCollectionCardInDeck(CollectionCard collectionCard, CardVisuals visuals)
        {
            if (dropConfirmAudio != null)
            {
                dropConfirmAudio.PlayRandom();
            }

            var collectionCardDisplayController = cardsPanel.GetVisualizer(collectionCard);
            if (collectionCardDisplayController != null)
            {
                // Marks the card's collection display as in the deck, when the panel shows that
                // card.
                collectionCardDisplayController.SetInDeckVisuals();
            }

            // Adding the card first redraws the deck panel, so the deck card visualizer looked up
            // on the next line exists for the new id.
            AddCardToDeck(collectionCard.CardTemplate.Id);
            var deckCardDisplayController = constructDeckPanel.GetDeckCardVisualizer(collectionCard.CardTemplate.Id);

            // The copy is squashed to 0.18 by 0.5 while it flies over 0.4 s into the deck slot,
            // then released to the visuals manager after the same 0.4 s.
            var scale = new Vector3(.18f, .5f, 1f);

            visuals.AnimateTo(.4f, deckCardDisplayController.transform, null, scale, true, CardVisuals.Size.None, 0,
                Ease.OutExpo);
            Routine.WaitForSeconds(.4f, () => { visualsManager.Reference.ReleaseCardVisuals(visuals); });
        }

        // Other //////////////////////////////////////////

        private void OnCancelButtonClicked()
        {
            SaveAndSwitchWindow(WindowID.MainMenuWindow);
        }

        /// <summary>
        /// Tests for changes against the snapshot: a different count is a change, and with equal
        /// counts any current id missing from the snapshot is a change. Only membership is checked,
        /// so order and repeat counts aren't compared; a snapshot of A, B, C against a current list
        /// of C, B, A counts as unchanged. A rename counts only while oldDeckName differs from the
        /// current name.
        /// </summary>
        private bool DeckChanged()
        {
            // When no deck is being edited, as right after a save, the deck counts as unchanged.
            if (selectedDeck == null)
            {
                return false;
            }

            if (selectedDeck.CardIds.Count != cardIdsForChangeCheck.Count)
            {
                return true;
            }

            for (var i = 0; i < selectedDeck.CardIds.Count; i++)
            {
                if (!cardIdsForChangeCheck.Contains(selectedDeck.CardIds[i]))
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(oldDeckName) && oldDeckName != selectedDeck.Name)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on every focus, so the full RefreshFilters call happens only while the panel isn't
        /// displaying yet.
        /// </summary>
        private void Display()
        {
            if (!cardsPanel.IsDisplaying)
            {
                cardsPanel.RefreshFilters(true);
            }
            else
            {
                cardsPanel.SoftDisplay();
            }
        }

        // Window Focus Callbacks /////////////////////////////////

        public void OnWindowFocus()
        {
            Display();
        }

        public void OnWindowHide()
        {
            // Clears the deck panel each time the window hides; the deck data itself is kept.
            constructDeckPanel.Cleanup();
        }

        /// <summary>
        /// Adds the card through the deck and redraws the deck panel, with ChangedCard assigned
        /// before Display is called; a null deck makes this do nothing.
        /// </summary>
        public void AddCardToDeck(string cardTemplateId)
        {
            if (selectedDeck == null)
            {
                return;
            }

            selectedDeck.AddCard(cardTemplateId);
            constructDeckPanel.ChangedCard = cardTemplateId;
            constructDeckPanel.Display(selectedDeck);
        }

        /// <summary>
        /// Mirrors AddCardToDeck, but removes one copy of the card instead.
        /// </summary>
        public void RemoveCardFromDeck(string cardTemplateId)
        {
            if (selectedDeck == null)
            {
                return;
            }

            selectedDeck.RemoveCard(cardTemplateId);
            constructDeckPanel.ChangedCard = cardTemplateId;
            constructDeckPanel.Display(selectedDeck);
        }

        // Private methods /////////////////////////////////

        private bool PointerOverCollection(PointerEventData eventData)
        {
            // With no event data, the pointer is treated as being over the collection.
            if (eventData == null)
            {
                return true;
            }

            // Height is measured from the bottom of the screen as a fraction: on a 1080-pixel
            // screen with the 0.4 border, y 540 gives 0.5, which is over the collection, and y 300
            // gives about 0.28, which is over the deck.
            return eventData.position.y / Screen.height > deckCollectionBorder;
        }

        public void OnBackButtonPressed()
        {
            // Clicking cancel from code sends the back button along the same save-or-discard route
            // to the main menu.
            cancelButton.Instance.Button.onClick.Invoke();
        }
    }
}
