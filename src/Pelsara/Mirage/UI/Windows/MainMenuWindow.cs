/*
 * The main menu screen. Its buttons open other windows; before opening campaign or matchmaking it
 * records the chosen game type in the shared game data. It also shows the reward for the next rank
 * and the currently selected deck, and the back button quits the application. Button listeners are
 * wired once in OnWindowInitialized. Rank-reset and language-change events are subscribed on show
 * and removed on hide, and a language change reruns the whole show routine. If the selected deck
 * ID matches no deck, a starter deck is requested, and DisplayDeck runs again once it exists.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Ranking;
using Pelsara.Mirage.Multiplayer.Trials;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
    public class MainMenuWindow : Window, IOnWindowHide, IOnWindowShow, IOnWindowInitialized, IOnBackButtonPressed
    {
        [SerializeField]
        private Button rankedButton;
        [SerializeField]
        private Button rankedRewardsButton;
        [SerializeField]
        private RankRewardVisualizer nextRankReward;
        [SerializeField]
        private Button campaignButton;
        [SerializeField]
        private Button kongButton;
        [SerializeField]
        private Button changeNameButton;
        [SerializeField]
        private Button settingsButton;
        [SerializeField]
        private Button deckSelectButton;
        [SerializeField]
        private Button shopButton;
        [SerializeField]
        private DeckButtonVisualizerSubPrefab deckButton;

        [SerializeField]
        private string deckErrorKey;

        private ServiceReference<ITrialsService> trialsService;
        private ServiceReference<GameDataService> gameDataService;
        private ServiceReference<IRankingService> rankingService;
        private ServiceReference<ILocalizationService> localization;
        private ServiceReference<UserDataService> userDataService;
        private ServiceReference<IDeckManager> deckManager;
        /// <summary>
        /// Obtained once when the component is constructed, and shared by the Kongregate button,
        /// the name-change popup and the guest check in OnWindowShow.
        /// </summary>
        KongregateAPI kongregate = KongregateAPI.GetAPI();

        private void OnCampaignButtonClick()
        {
            // The mode is stored in the shared game data before the campaign window opens, so that
            // data already names the chosen mode when that window appears.
            gameDataService.Reference.GameType = GameType.Campaign;
            
            windowService.Reference.Open(WindowID.CampaignGroupWindow);
        }

        private void OnRankedButtonClick()
        {
            
            gameDataService.Reference.GameType = GameType.Ranked;

            windowService.Reference.Open(WindowID.MatchmakingWindow);
        }

        private void OnTrialsButtonClick()
        {
            
            gameDataService.Reference.GameType = GameType.Trials;

            windowService.Reference.Open(WindowID.TrialsStartWindow);
        }

        private void OnKongClick()
        {
            kongregate.Mobile.OpenKongregateWindow();
        }

        private void OnChangeNameClick()
        {
            // Shows the localized message with a single extra button, which opens the Kongregate
            // window on its registration view.
            InfoPopupWindow.ShowButtonOrClose(
                "To kongregate",
                localization.Reference.GetString("changename_message"),
                new ButtonData("button_tokong", () =>
                {
                    kongregate.Mobile.OpenKongregateWindow("registration");
                }));
        }

        private void OnClickRankRewards()
        {
            windowService.Reference.Open(WindowID.RankRewardsPopupWindow);
        }

        private void OnDeckClick(DeckTemplate template)
        {
            DeckEditWindow.Show(template);
        }

        void OnClickShop()
        {
            ShopWindow.Show();
        }

        public void OnWindowShow()
        {
            DisplayRank();
            DisplayDeck();

            // Lets the device sleep again. MatchmakingWindow sets NeverSleep while it searches,
            // and returning here undoes that.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            // The name-change button appears only for guest accounts, and only when the Kongregate
            // API object exists.
            changeNameButton.gameObject.SetActive(kongregate != null && kongregate.Services.IsGuest());

            // Subscribed on each show and removed in OnWindowHide, so a hidden menu does not
            // redraw after a rank reset.
            rankingService.Reference.OnRankResetEvent += DisplayRank;

            localization.Reference.OnLanguageChangeEvent += OnLanguageChanged;
        }

        public void OnWindowHide()
        {
            rankingService.Reference.OnRankResetEvent -= DisplayRank;
            localization.Reference.OnLanguageChangeEvent -= OnLanguageChanged;
        }

        public void DisplayRank()
        {
            int rank = userDataService.Reference.UserData.SeasonRank;
            // The next rank is one below the current value. For example, SeasonRank 12 makes the
            // lookup search for the reward whose Key is 11.
            int nextRank = rank - 1;

            var rewards = rankingService.Reference.GetRewardList();

            // If no entry has that key, Find returns the element type's default, and that value is
            // passed to the visualizer unchanged.
            var nextReward = rewards.Find(reward => reward.Key == nextRank);
            
            // Reset clears the previous reward before Initialize and Display draw the new one, so
            // a redraw after a rank reset or a language change starts from a clean state.
            nextRankReward.Reset();
            nextRankReward.Initialize(nextReward);
            nextRankReward.Display();
        }

        public void DisplayDeck()
        {
            string selectedDeckID = gameDataService.Reference.SelectedDeckID;
            var deckTemplate = deckManager.Reference.GetDeck(selectedDeckID);
            // When a deck exists, the deck button is shown and filled, and the starter-deck path
            // below is skipped.
            if(deckTemplate != null)
            {
                deckButton.gameObject.SetActive(true);
                deckButton.Instance.Initialize(deckTemplate);
                deckButton.Instance.Display();
                return;
            }

            // The success callback calls DisplayDeck again, which now finds the created deck.
            // Until then the deck button stays hidden. On failure, DeckCreationFailed runs
            // instead.
            deckManager.Reference.CreateStarterDeck(
                (_) => DisplayDeck(),
                DeckCreationFailed);
            deckButton.gameObject.SetActive(false);
        }

        private void DeckCreationFailed()
        {
            // Only non-debug builds show the blocking popup, using the serialized localization
            // key. Debug builds do nothing here.
            if (!Debug.isDebugBuild)
            {
                InfoPopupWindow.ShowBlockingMessage(
                    string.Empty,
                    localization.Reference.GetString(this.deckErrorKey));

                Debug.Log("Starter Deck could not be created");
            }
        }

        public void OnWindowInitialized(Window window)
        {
            rankedButton.onClick.AddListener(OnRankedButtonClick);
            campaignButton.onClick.AddListener(OnCampaignButtonClick);
            kongButton.onClick.AddListener(OnKongClick);
            changeNameButton.onClick.AddListener(OnChangeNameClick);
            settingsButton.onClick.AddListener(OnClickSettings);
            rankedRewardsButton.onClick.AddListener(OnClickRankRewards);
            shopButton.onClick.AddListener(OnClickShop);
            // Selecting the displayed deck opens that deck in DeckEditWindow.
            deckButton.Instance.OnDeckSelectedEvent += OnDeckClick;
        }

        private void OnLanguageChanged(ILocalizationService obj)
        {
            // Reruns the show routine so the rank reward and the deck button are redrawn in the
            // new language.
            OnWindowShow();
        }

        private void OnDestroy()
        {
            rankedButton.onClick.RemoveAllListeners();
            campaignButton.onClick.RemoveAllListeners();
            kongButton.onClick.RemoveAllListeners();
            settingsButton.onClick.RemoveAllListeners();
            rankedRewardsButton.onClick.RemoveAllListeners();

            deckButton.Instance.OnDeckSelectedEvent -= OnDeckClick;
        }

        private void OnClickSettings()
        {
            windowService.Reference.Open(WindowID.OptionsWindow);
        }

        /// <summary>
        /// Back on the main menu quits the application rather than navigating anywhere.
        /// </summary>
        public void OnBackButtonPressed()
        {
            Application.Quit();
        }
    }
}
