/*
 * Shows three steps on the local player's turns in the second stage. Each local TurnStarted arms a
 * ResultQueueFinished listener that removes itself, so OnLocalPlayerInputStarted runs once per
 * local turn after that turn's results are processed, and turnCounter picks what to show. The
 * first such turn shows the mana panel, then the card mana panel, each ended by a tap. The second
 * shows a balloon on targeted spells that ends when the result queue next starts.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.UI.Windows.Gameplay;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Tutorial
{
    public class Stage2Tutorial : StageTutorial
    {
        [Header("Mana Rules")]
        [SerializeField] private CanvasGroup manaGroup;

        [Header("Card Mana Rules")]
        [SerializeField] private CanvasGroup cardManaGroup;
        [SerializeField] private RectTransform cardPosition;

        [Header("Targeted Spell Rules")]
        [SerializeField] private string targetedSpellTitle;
        [SerializeField] private string targetedSpellDescription;

        private ServiceReference<PlayerCardVisualsController> cardVisuals = new ServiceReference<PlayerCardVisualsController>();
        private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();
        private GameResultQueue resultQueue { get { return gameService.Reference.GameResultQueue; } }

        /// <summary>
        /// Number of local turns whose result queue has finished, counted from 0; read before it is
        /// incremented in OnLocalPlayerInputStarted.
        /// </summary>
        private int turnCounter;

        protected override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            resultQueue.AddResultListener<TurnStarted>(OnLocalPlayerStartTurn, IsPlayerMe);
            manaGroup.gameObject.SetActive(false);
            manaGroup.alpha = 0f;
            cardManaGroup.gameObject.SetActive(false);
            cardManaGroup.alpha = 0f;
        }

        private bool IsPlayerMe(IPlayerResult gameResult)
        {
            return gameResult.Player.GetPlayerType() == PlayerType.LocalPlayer;
        }

        private void OnLocalPlayerStartTurn(TurnStarted gameResult)
        {
            // Added on each local turn start; OnLocalPlayerInputStarted removes it on its first
            // call.
            resultQueue.AddResultListener<ResultQueueFinished>(OnLocalPlayerInputStarted);
        }

        private void OnLocalPlayerInputStarted(ResultQueueFinished gameResult)
        {
            resultQueue.RemoveResultListener<ResultQueueFinished>(OnLocalPlayerInputStarted);

            // Trace: the first local turn sees 0 and shows mana, the second sees 1 and shows the
            // targeted spell balloon, the third sees 2 and shows nothing, the fourth sees 3 and
            // removes the TurnStarted listener, so no later turns are counted.
            if (turnCounter == 0)
            {
                ShowManaTutorial();
            }
            else if (turnCounter == 1)
            {
                ShowTargetedSpellTutorial();
            }
            else if(turnCounter==3)
            {
                resultQueue.RemoveResultListener<TurnStarted>(OnLocalPlayerStartTurn, IsPlayerMe);
            }

            turnCounter++;
            
        }

        private void ShowManaTutorial()
        {
            tutorialWidgets.TapToContinue(OnManaContinue);
            manaGroup.gameObject.SetActive(true);
            manaGroup.DOFade(1f, 0.4f);
        }

        private void OnManaContinue()
        {
            EndTutorialStep("Explains Manapool", 1);
            // The card mana step starts only after the mana panel has faded out and been
            // deactivated.
            manaGroup.DOFade(0f, 0.4f).OnComplete(() =>
            {
                manaGroup.gameObject.SetActive(false);
                ShowCardManaTutorial();
            });
        }

        private void ShowCardManaTutorial()
        {
            tutorialWidgets.TapToContinue(OnCardManaContinue);
            cardManaGroup.gameObject.SetActive(true);
            cardManaGroup.DOFade(1f, 0.4f);
            // Card 0 loses its highlight and is shown at cardPosition for this panel;
            // OnCardManaContinue re-enables the highlight and reorders the hand.
            cardVisuals.Reference.HandVisualsController.SetHighlightActive(0, false);
            cardVisuals.Reference.HandVisualsController.DisplayCardAt(0, cardPosition);
        }

        private void OnCardManaContinue()
        {
            EndTutorialStep("Explains Mana Attribute", 2);
            cardManaGroup.DOFade(0f, 0.4f).OnComplete(() =>
            {
                cardManaGroup.gameObject.SetActive(false);
                cardVisuals.Reference.HandVisualsController.SetHighlightActive(0, true);
                cardVisuals.Reference.HandVisualsController.ReorderCards(0, 0.3f);
            });
        }

        private void ShowTargetedSpellTutorial()
        {
            // Step 3 has no tap: any ResultQueueStarted after the balloon appears ends it, and
            // that listener removes itself.
            resultQueue.AddResultListener<ResultQueueStarted>(OnResultQueueStarted);
            tutorialWidgets.ShowBalloon(targetedSpellTitle, targetedSpellDescription, 625, null, true);
        }

        private void OnResultQueueStarted(ResultQueueStarted gameResult)
        {
            EndTutorialStep("Explains Targetted Spells", 3, true);
            resultQueue.RemoveResultListener<ResultQueueStarted>(OnResultQueueStarted);
        }
    }
}
