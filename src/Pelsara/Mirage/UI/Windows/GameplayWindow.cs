/*
 * Gameplay HUD window that fades in when a game starts or resumes, and offers a concede action.
 * Entering GameplayState opens it. Game initialization makes it transparent and disables
 * conceding. The start result fades it in, then releases the result and enables concede. A
 * GameEnded result closes it.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Pelsara.Framework.Audio;
using Pelsara.Framework.Animations;
using Pelsara.Framework.UserInterface;
using Pelsara.Framework.Localization;
using Pelsara.Framework.SubPrefab;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;

using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.StateMachine.Game;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.UI.Widgets.Popups;

using System;
using Pelsara.Mirage.UI.Windows;

namespace Pelsara.Mirage.UI.Windows
{
    public class GameplayWindow : Window, IOnWindowInitialized, IOnBackButtonPressed
    {
        #region Variables

        [SerializeField]
        private CanvasGroup canvasGroup = null;

        [SerializeField]
        private TextButtonSubPrefab concedeButton = null;

        private ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();
        private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();
        private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

        #endregion


        public void OnWindowInitialized(Window window)
        {
            // Clicking concede only asks for confirmation. The forfeit happens in the popup's
            // button, which passes the forfeit result to StatusWindow and disables concede so it
            // cannot be sent twice.
            concedeButton.Instance.Button.onClick.AddListener(delegate()
            {
                InfoPopupWindow.ShowButtonOrClose("Concede", localization.Reference.GetString("gameplay_concedequestion"), new ButtonData("gameplay_concede", delegate ()
                {
                    StatusWindow.Show(gameService.Reference.ForfeitGame(), false);
                    concedeButton.Instance.Button.interactable = false;
                }));
            });

            gameStateMachine.Reference.GetState<GameplayState>().OnEnterEvent += delegate ()
            {
                windowService.Reference.Open(WindowID.GameplayWindow);
            };

            gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
        }

        private void OnDestroy()
        {
            gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
        }
        private void OnGameInitialized()
        {
            // Keeps the device screen awake during play.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            concedeButton.Instance.Button.interactable = false;
            GameResultQueue queue = gameService.Reference.GameResultQueue;
            queue.AddResultListener<GameStarted>(OnGameStarted);
            // A resumed game gets the same fade-in as a new one.
            queue.AddResultListener<GameResumed>(OnGameStarted);
            queue.AddResultListener<GameEnded>(OnGameEnded);
            canvasGroup.alpha = 0;
        }

        private void OnGameStarted(GameResult gameResult, Action finishResult)
        {
            // Waits 3.2 s, then fades to opaque over 0.5 s. Only after about 3.7 s does it call
            // finishResult and enable concede.
            DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
            sequence.AppendInterval(3.2f);
            sequence.Append(canvasGroup.DOFade(1, .5f));
            sequence.Play().OnComplete(delegate ()
            {
                finishResult.Invoke();
                concedeButton.Instance.Button.interactable = true;
            });
        }

        private void OnGameEnded(GameEnded gameResult)
        {
            Close();
        }

        public void OnBackButtonPressed()
        {
            // Back does nothing while concede is disabled, that is during the intro fade and after
            // a forfeit. Otherwise it opens the same confirmation as a click.
            if(concedeButton.Instance.Button.interactable)
                concedeButton.Instance.Button.onClick.Invoke();
        }
    }
}
