/*
 * Shows a deck as a button with its name and kingdom artwork and marks it when it is the selected
 * deck. A click raises OnDeckSelectedEvent, and the optional remove button deletes the deck
 * through the deck manager. A companion sub-prefab sizes each instance's RectTransform when it is
 * instantiated.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Framework.SubPrefab;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class DeckButtonVisualizer : DataVisualizer<DeckTemplate> {
        private ServiceReference<GameDataService> gameDataService = new ServiceReference<GameDataService>();

        [SerializeField]
        private bool smallVisuals;
        [SerializeField]
        private Button deckButton;
        [SerializeField]
        private TextMeshProUGUI deckNameLabel;
        [SerializeField]
        private Image deckBackground;
        [SerializeField]
        private Button removeButton;
        [SerializeField]
        private GameObject selectionObject;

        public event Action<DeckTemplate> OnDeckSelectedEvent;

        private ServiceReference<IDeckManager> deckManager = new ServiceReference<IDeckManager>();

        public void SetSelected()
        {
            // Hidden when no deck is bound; otherwise the deck is compared by DeckId with the
            // selected deck ID from game data.
            selectionObject.gameObject.SetActive(Item != null && gameDataService.Reference.SelectedDeckID == Item.DeckId);
        }

        protected override void OnInitialize(DeckTemplate deckTemplate)
        {
            deckButton.onClick.AddListener(DispatchOnDeckButton);

            if (removeButton != null) {
                // The remove button is offered only while more than one deck exists; its
                // visibility is set at initialize time and is not refreshed on display.
                removeButton.gameObject.SetActive(deckManager.Reference.DeckAmount > 1);
                removeButton.onClick.AddListener(RemoveClicked);
            }
        }

        private void RemoveClicked()
        {
            deckManager.Reference.RemoveDeck(Item);
        }

        private void SetDeckVisual()
        {
            // smallVisuals picks the kingdom's small deck sprite instead of the regular one.
            deckBackground.sprite = smallVisuals ? Item.Kingdom.GetVisuals().SmallDeckSprite.Get() : Item.Kingdom.GetVisuals().DeckSprite.Get();
        }

        private void DispatchOnDeckButton()
        {
            if (OnDeckSelectedEvent != null)
            {
                OnDeckSelectedEvent(Item);
            }
        }

        protected override void OnDisplay()
        {
            // A null Item skips the name and art but still updates the selection marker.
            if(Item != null) {
                deckNameLabel.text = Item.Name;
                SetDeckVisual();
            }

            SetSelected();
        }

        protected override void OnReset()
        {
            // Clearing listeners here balances the AddListener calls in OnInitialize, so
            // re-initializing does not invoke handlers twice.
            deckButton.onClick.RemoveAllListeners();

            if (removeButton != null) {
                removeButton.onClick.RemoveAllListeners();
            }

            OnDeckSelectedEvent = null;
        }
    }

    public class DeckButtonVisualizerSubPrefab : SubPrefab<DeckButtonVisualizer> {
        [SerializeField]
        private float width = 330f, height = 570f;
        public override void OnInstantiate () {
            RectTransform rect = Instance.GetComponent<RectTransform>();
            // Sets the instance to width by height, which is 330 by 570 unless changed in the
            // inspector.
            rect.sizeDelta = new Vector2(width, height);
        }
    }
}
