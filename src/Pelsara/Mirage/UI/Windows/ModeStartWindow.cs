/*
 * Abstract base for mode start screens. It shows either the selected deck or a select-deck button,
 * and makes the start button interactable only when the selected deck exists. Both the select
 * button and the displayed deck open the deck selection popup. Deck state is refreshed on focus,
 * and show plays an entrance animation. Subclasses supply OnStartButtonClick and may override
 * SetStartButton and the lifecycle hooks.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.UI.Widgets.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Mirage.UI.Windows.Matchmaking;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Windows
{
    public abstract class ModeStartWindow : Window, IOnWindowFocus, IOnWindowShow, IOnWindowInitialized
    {
        protected ServiceReference<IGameService> gameService;
        protected ServiceReference<GameDataService> gameDataService;
        private ServiceReference<IDeckManager> deckManager;

        [SerializeField]
        protected TextButtonSubPrefab startButton;
        [SerializeField]
        private Button selectDeckButton;
        [SerializeField]
        private DeckButtonVisualizerSubPrefab deckDisplayController;
        [SerializeField]
        private CanvasGroup canvasGroup;


        private bool openedDeckPopup;

        public virtual void OnWindowInitialized(Window window)
        {
            selectDeckButton.onClick.AddListener(OnSelectDeckButtonClick);
            startButton.Instance.Button.onClick.AddListener(OnStartButtonClick);
            deckDisplayController.Instance.OnDeckSelectedEvent += OnSelectDeckButtonClick;
        }

        public virtual void OnWindowShow()
        {
            if (this.openedDeckPopup)
            {
                OnSelectDeckButtonClick();
            }
            
            // From() plays the tweens toward the current state. The window starts 15 units lower
            // and rises with an overshoot over 0.5 s, while the canvas fades in from transparent
            // over 0.3 s.
            transform.DOLocalMove(transform.localPosition + (Vector3.up * -15f), .5f).From().SetEase(Ease.OutBack);
            canvasGroup.DOFade(0f, .3f).From();
        }

        public virtual void OnWindowFocus()
        {
            openedDeckPopup = false;

            // Runs on every focus, so a deck chosen in the selection popup is picked up when this
            // window regains focus.
            string selectedDeckID = gameDataService.Reference.SelectedDeckID;
            var deckTemplate = deckManager.Reference.GetDeck(selectedDeckID);
            if (deckTemplate != null)
            {
                SetStartButton(true);

                selectDeckButton.gameObject.SetActive(false);

                deckDisplayController.gameObject.SetActive(true);
                deckDisplayController.Instance.Initialize(deckTemplate);
                deckDisplayController.Instance.Display();
                return;
            }
            SetStartButton(false);

            selectDeckButton.gameObject.SetActive(true);
            deckDisplayController.gameObject.SetActive(false);
        }

        /// <summary>
        /// Overridable hook. The base version only toggles whether the start button can be clicked.
        /// </summary>
        protected virtual void SetStartButton(bool value)
        {
            this.startButton.Instance.Button.interactable = value;
        }

        /// <summary>
        /// Adapts the deck-selected event's signature. The deck argument is ignored, so clicking
        /// the displayed deck opens the selection popup.
        /// </summary>
        private void OnSelectDeckButtonClick(DeckTemplate deckTemplate)
        {
            OnSelectDeckButtonClick();
        }

        private void OnSelectDeckButtonClick()
        {
            windowService.Reference.Open(WindowID.DeckSelectionPopupWindow);
        }

        protected abstract void OnStartButtonClick();
    }
}
