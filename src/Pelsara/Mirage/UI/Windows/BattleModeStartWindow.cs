/*
 * BattleModeStartWindow is the battle mode select screen. Its mode buttons slide and fade in;
 * picking casual or ranked stores the GameType in the game data service, switches the background,
 * hides the other buttons, moves the chosen one up, reveals the deck selection and raises
 * OnGameModeSelectedEvent. When focus returns here from matchmaking, the deck selection popup or
 * the rank rewards popup, the last chosen mode's screen is restored; from any other window the
 * screen resets to mode select. Back goes from deck select to mode select, or otherwise to the
 * main menu.
 */
namespace Pelsara.Mirage.UI.Windows
{
	using DG.Tweening;
	using Framework.Core.ServiceLocator;
	using Framework.UserInterface;
	using Multiplayer.Ranking;
	using Multiplayer;
	using Pelsara.Mirage.Client.Data;
	using Pelsara.Mirage.Camera;
	using Pelsara.Mirage.UI.Widgets.Buttons;
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using Framework.Routines;

	public sealed class BattleModeStartWindow : ModeStartWindow, IOnBackButtonPressed
	{
		#region Fields
		[SerializeField] private Button casualButton;
		[SerializeField] private Button rankedButton;
		[SerializeField] private RectTransform[] buttons;
		[SerializeField] private GameObject deckSelect;
		[SerializeField] private CanvasGroup deckGroup;
		[SerializeField] private TextButtonSubPrefab backButton;
		[SerializeField] private Button rankRewardsButton;

		private ServiceReference<IRankingService> rankingService = new ServiceReference<IRankingService>();
		private ServiceReference<UserDataService> userData = new ServiceReference<UserDataService>();
		private ServiceReference<BackgroundController> backgroundController = new ServiceReference<BackgroundController>();
		private Sequence buttonShowSequence;
		private Sequence deckSelectSequence;
		private Window window;
		#endregion

		#region Events
		public event Action<GameType> OnGameModeSelectedEvent;
		#endregion

		#region Evetns
		private void DispatchGameModeSelectedEvent(GameType gameType)
		{
			if (OnGameModeSelectedEvent != null)
			{
				this.OnGameModeSelectedEvent(gameType);
			}
		}
		#endregion

		#region Methods

		#region Public Methods
		public override void OnWindowInitialized(Window window)
		{
			base.OnWindowInitialized(window);
			this.window = window;
			this.windowService.Reference.OnFocusWindowChangedEvent += OnFocusWindowChangedEvent;
			
			casualButton.onClick.AddListener(OpenCasualStartScreen);
			rankedButton.onClick.AddListener(OpenRankedStartScreen);
			backButton.Instance.Button.onClick.AddListener(OnBackClick);
			rankRewardsButton.onClick.AddListener(OnRewardsClick);

			// Builds the sequences once; they are replayed later with Restart or Complete.
			CreateTransitions();
		}
		#endregion

		#region Private Methods

		#region Controller Screen Transition
		private void CreateTransitions()
		{
			// SetAutoKill(false) keeps the sequence alive after it finishes, so Restart can replay
			// it each time mode select opens.
			this.buttonShowSequence = DOTween.Sequence().SetAutoKill(false);
			for(int i = 0; i < this.buttons.Length; ++i)
			{
				RectTransform button = this.buttons[i];
				// Every entry in buttons needs a CanvasGroup and a Button component, which are
				// fetched here and in OpenModeSelectScreen.
				CanvasGroup group = button.GetComponent<CanvasGroup>();
				// The resting Y is captured once, at build time, so a replay puts a button back in
				// its place even after TransitionDeckSelect has moved it.
				float originalY = button.anchoredPosition.y;
				// Later buttons start earlier: index 0 starts at 0.1 s, index 1 at 0.05 s and
				// index 2 at 0 s.
				float delay = 0.1f - (0.05f * i);
				float duration = 0.54f;
				// At time 0 each button is reset to active, transparent and 500 units below its
				// resting Y, so every replay starts from the same state.
				this.buttonShowSequence.InsertCallback(0, () =>
				{
					button.gameObject.SetActive(true);
					group.alpha = 0f;
					button.anchoredPosition = new Vector2 (button.anchoredPosition.x, originalY - 500f);
				});
				this.buttonShowSequence.Insert(delay, button.DOAnchorPosY(originalY, duration).SetEase(Ease.OutQuint));
				this.buttonShowSequence.Insert(delay, group.DOFade(1f, duration));
			}

			this.deckSelectSequence = DOTween.Sequence().SetAutoKill(false);
			// From() makes the deck panel rise 15 units into its current local position and fade
			// in from zero, starting about 0.23 s into the sequence.
			this.deckSelectSequence.Insert(0.2333f, deckSelect.transform.DOLocalMove(deckSelect.transform.localPosition + Vector3.up * -15f, 0.5f).From().SetEase(Ease.OutBack));
			this.deckSelectSequence.Insert(0.233f, this.deckGroup.DOFade(0f, 0.3f).From());
		}
		#endregion
		#region GameStartScreen
		private void OnFocusWindowChangedEvent(IWindow oldWindow, IWindow newWindow)
		{
			// Only changes that bring focus to this window are handled.
			if (oldWindow == null || newWindow == null || newWindow.ID != this.window.ID)
				return;

			if (oldWindow.ID == WindowID.MatchmakingWindow
				|| oldWindow.ID == WindowID.DeckSelectionPopupWindow
				|| oldWindow.ID == WindowID.RankRewardsPopupWindow)
			{
				if (gameDataService.Reference.GameType == GameType.Casual)
				{
					OpenCasualStartScreen();
				}
				else
				{
					OpenRankedStartScreen();
				}
				return;
			}
			OpenModeSelectScreen();
		}

		private void OpenModeSelectScreen()
		{
			this.backgroundController.Reference.SetBackground(Pelsara.Mirage.Camera.Background.Standard);

			this.deckSelect.gameObject.SetActive(false);

			for (int i = 0; i < buttons.Length; ++i)
			{
				// Makes the buttons clickable again, including the one SetView disabled.
				buttons[i].GetComponent<Button>().interactable = true;
			}

			this.buttonShowSequence.Restart();
		}

		private void OpenCasualStartScreen()
		{
			gameDataService.Reference.GameType = GameType.Casual;
			this.SetView(casualButton);
			backgroundController.Reference.SetBackground(Pelsara.Mirage.Camera.Background.Casual);
			DispatchGameModeSelectedEvent(GameType.Casual);
		}

		private void OpenRankedStartScreen()
		{
			gameDataService.Reference.GameType = GameType.Ranked;
			this.SetView(rankedButton);
			backgroundController.Reference.SetBackground(Pelsara.Mirage.Camera.Background.Ranked);
			DispatchGameModeSelectedEvent(GameType.Ranked);
		}

		private void OnRewardsClick()
		{
			this.windowService.Reference.Open(WindowID.RankRewardsPopupWindow);
		}
		#endregion
		public void SetView(Button button)
		{
			// Stop last sequence
			this.buttonShowSequence.Complete();

			button.interactable = false;
			// The chosen button has to be one of the entries in buttons; otherwise every entry is
			// hidden and the deck selection never opens.
			for (int i = 0; i < buttons.Length; ++i)
			{
				if (buttons[i].gameObject != button.gameObject)
				{
					buttons[i].gameObject.SetActive(false);
				}
				else
				{
					StartCoroutine(TransitionDeckSelect(buttons[i]));
				}
			}
		}
		#region OnButtonClick
		private void OnBackClick()
		{
			// The deck selection being active is how the window tells it is past mode select.
			if(this.deckSelect.gameObject.activeSelf)
			{
				this.OpenModeSelectScreen();
			}
			else
			{
				this.windowService.Reference.Open(WindowID.MainMenuWindow);
			}		
		}
		#endregion

		/// <summary>
		/// Shows the deck panel, replays its entry animation, and moves the chosen button to Y 0
		/// over 0.266 s.
		/// </summary>
		private IEnumerator TransitionDeckSelect(RectTransform activeButton)
		{
			this.deckSelect.gameObject.SetActive(true);

			this.deckSelectSequence.Restart();
			activeButton.DOAnchorPosY(0f, 0.266f).SetEase(Ease.InOutCirc);
			yield return this.deckSelectSequence.WaitForCompletion();
		}

		protected override void OnStartButtonClick()
		{
			// When the matchmaking window later gives focus back, OnFocusWindowChangedEvent
			// restores the chosen mode's screen.
			windowService.Reference.Open(WindowID.MatchmakingWindow);
		}

		public void OnBackButtonPressed()
		{
			// Invokes the back button's click, so a device back press takes the same path as
			// OnBackClick.
			this.backButton.Instance.Button.onClick.Invoke();
		}
		#endregion
		#endregion
	}
}
