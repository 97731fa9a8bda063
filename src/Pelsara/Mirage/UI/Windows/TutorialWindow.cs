/*
 * Runs one tutorial prefab at a time, chosen either by the ID of a window that was just shown or
 * by the selected campaign stage when a campaign game initializes. Starting a tutorial first ends
 * and destroys any running one, clones the chosen prefab under tutorialRoot, starts it, and opens
 * this window if it is hidden. The running tutorial uses the public methods to show a speech
 * balloon, block input and wait for a tap on the continue button. OnWindowInitialized builds the
 * stage lookup and listens for window shows, and OnGameSceneStart listens for game start and end;
 * tutorials load only after these run.
 */
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows.Gameplay;
using Pelsara.Mirage.UI.Windows.Tutorial;
using Pelsara.Mirage.UI.Widgets.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Pelsara.Mirage.Client;
using DG.Tweening;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Framework.Routines;

namespace Pelsara.Mirage.UI.Windows
{
	public class TutorialWindow : Window, IOnWindowInitialized, IOnGameSceneStart
    {
        /// <summary>
        /// These are prefabs; LoadTutorial clones them rather than using them directly.
        /// </summary>
        [SerializeField] private StageTutorial[] campaignStageTutorials;
        [SerializeField] private WindowTutorial[] windowTutorials;

        [SerializeField] private GameObject tutorialRoot;
        [SerializeField] private Button continueButton;
        [SerializeField] private UICollider interactionBlocker;

        [SerializeField] private TextBalloonSubPrefab balloon;
        [SerializeField] private TextBalloonSubPrefab continueBalloon;

        private readonly ServiceReference<CampaignService> campaignService;
        private readonly ServiceReference<GameDataService> gameDataService;
        private readonly ServiceReference<IGameService> gameService;

        private readonly ServiceReference<PlayerCardVisualsController> playerCardController;

        /// <summary>
        /// Filled once in OnWindowInitialized; Dictionary.Add throws on a repeated StageID, so each
        /// stage can have at most one entry.
        /// </summary>
        private readonly Dictionary<string, StageTutorial> stageTutorialsById = new Dictionary<string, StageTutorial>();

        public TutorialBase SelectedTutorial => selectedTutorial;

        private TutorialBase selectedTutorial;
        private TextBalloonSubPrefab selectedBalloon;
        private Sequence balloonTween;

        /// <summary>
        /// Hides the balloons, continue button and blocker so nothing shows until a tutorial asks
        /// for it.
        /// </summary>
        public void OnWindowInitialized(Window window)
        {
            balloon.gameObject.SetActive(false);
            continueBalloon.gameObject.SetActive(false);
            continueButton.gameObject.SetActive(false);
            interactionBlocker.gameObject.SetActive(false);
            windowService.Reference.OnShowWindowEvent += OnWindowShown;

            for (var index = 0; index < campaignStageTutorials.Length; index++)
            {
                stageTutorialsById.Add(campaignStageTutorials[index].StageID, campaignStageTutorials[index]);
            }
        }

        /// <summary>
        /// Every window tutorial whose WindowID matches is loaded in turn; if several match, each
        /// load closes the previous one and only the last stays running.
        /// </summary>
        private void OnWindowShown(IWindow obj)
        {
            for (var index = 0; index < windowTutorials.Length; index++)
            {
                if (obj.ID == windowTutorials[index].WindowID)
                {
                    LoadWindowTutorial(windowTutorials[index]);
                }
            }
        }

        public void OnGameSceneStart()
        {
            gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
            gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
        }

        private void OnGameInitialized()
        {
            // Other game types load nothing here.
            if (gameDataService.Reference.GameType == GameType.Campaign)
            {
                LoadCampaignTutorial();
            }
        }

        private void OnGameTerminated()
        {
            // The window is closed only when a tutorial was running.
            if (selectedTutorial != null)
            {
                CloseTutorial(selectedTutorial);
                windowService.Reference.Close(this);
            }
        }

        private void LoadWindowTutorial(WindowTutorial tutorial)
        {
            if (selectedTutorial != null)
            {
                CloseTutorial(selectedTutorial);
            }

            LoadTutorial(tutorial);
        }

        private void LoadCampaignTutorial()
        {
            if (selectedTutorial != null)
            {
                CloseTutorial(selectedTutorial);
            }

            // A stage with no entry returns here, but the earlier tutorial has already been closed
            // above, so no tutorial runs for that stage.
            if (!stageTutorialsById.TryGetValue(campaignService.Reference.SelectedStage.Id, out StageTutorial tutorial))
            {
                return;
            }

            LoadTutorial(tutorial);
        }

        private void LoadTutorial(TutorialBase tutorial)
        {
            if (selectedTutorial != null)
            {
                CloseTutorial(selectedTutorial);
            }

            // SetParent with worldPositionStays false keeps the prefab's local layout relative to
            // tutorialRoot instead of its world position.
            selectedTutorial = Instantiate(tutorial);
            selectedTutorial.transform.SetParent(tutorialRoot.transform, false);
            selectedTutorial.StartTutorial();

            // Opens the window only when hidden, so a tutorial started by an event becomes
            // visible.
            if (!gameObject.activeInHierarchy)
            {
                windowService.Reference.Open(this);
            }
        }

        private void CloseTutorial(TutorialBase tutorial)
        {
            // EndTutorial runs before Destroy so the tutorial can clean up while its object still
            // exists, and the balloon is hidden so its text does not outlive the tutorial.
            tutorial.EndTutorial();
            HideBalloon();
            Destroy(tutorial.gameObject);
        }

        /// <summary>
        /// A callback selects continueBalloon and arms the continue button; without one the plain
        /// balloon is shown and no tap is awaited.
        /// </summary>
        public void ShowBalloon(string title, string description, float heightFromCenter = 338, Action tapToContinueCallback = null, bool hideWhenCardDragged = false)
        {
            if (tapToContinueCallback != null)
            {
                selectedBalloon = continueBalloon;
            }
            else
            {
                selectedBalloon = balloon;
            }

            selectedBalloon.gameObject.SetActive(true);
            selectedBalloon.Instance.SetContent(title, description, true);
            selectedBalloon.Instance.Show();

            // Offset is in the parent's local units; the default 338 gives a localPosition of (0,
            // 338, 0).
            selectedBalloon.transform.localPosition = Vector3.up * heightFromCenter;

            TapToContinue(tapToContinueCallback);

            // While subscribed, the balloon hides when a card drag begins and reappears if the
            // drag ends without playing the card.
            if (hideWhenCardDragged)
            {
                playerCardController.Reference.CardDragPointer.OnCardDragBegin += OnCardDragBegin;
                playerCardController.Reference.CardDragPointer.OnCardDragEnd += OnCardDragEnd;
            }
        }

        private void OnCardDragBegin(CardVisuals visuals, PointerEventData pointerEventData)
        {
            HideBalloon();
        }

        private void OnCardDragEnd(CardVisuals visuals, bool played)
        {
            // Playing the card ends the drag handling, so later drags no longer hide the balloon.
            if (played)
            {
                playerCardController.Reference.CardDragPointer.OnCardDragBegin -= OnCardDragBegin;
                playerCardController.Reference.CardDragPointer.OnCardDragEnd -= OnCardDragEnd;
            }
            else
            {
                selectedBalloon.Instance.Show();
            }
        }

        public void HideBalloon()
        {
            // Null until ShowBalloon has run once.
            if (selectedBalloon != null)
            {
                selectedBalloon.Instance.Hide();
            }
        }

        public void DisableInteraction()
        {
            interactionBlocker.gameObject.SetActive(true);
        }

        public void EnableInteraction()
        {
            interactionBlocker.gameObject.SetActive(false);
        }

        /// <summary>
        /// A null callback leaves the button hidden. The listener hides the button and removes all
        /// listeners before calling the callback, so the callback can call TapToContinue again for
        /// the next step without the old listener firing.
        /// </summary>
        public void TapToContinue(Action callback)
        {
            if (callback == null)
            {
                return;
            }

            continueButton.gameObject.SetActive(true);
            continueButton.onClick.AddListener(() =>
            {
                continueButton.gameObject.SetActive(false);
                continueButton.onClick.RemoveAllListeners();
                callback();
            });
        }

        public void Continue()
        {
            // Triggers the same path as a tap, and does nothing while no tap is pending because
            // the button is then inactive.
            if (continueButton.IsActive())
            {
                continueButton.onClick.Invoke();
            }
        }
    }
}
