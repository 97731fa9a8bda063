/*
 * Walks the player through the first stage as a chain of steps, each started by a result from the
 * shared GameResultQueue or by a tap on the tutorial window. Each step registers a listener or a
 * TapToContinue callback and shows a CanvasGroup or balloon. It then removes its listener, calls
 * EndTutorialStep with its number and starts the next step, so steps 1 to 8 can only run in order.
 * The first attack of the stage is caught separately at any point and becomes step 9.
 * Time.timeScale is paused for the auto-movement and combat steps, so tweens meant to run during
 * those pauses use unscaled time, and timescaleTween is shared so either resume path can stop the
 * combat time-scale tween.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.UI.Windows.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Tutorial
{
    public class Stage1Tutorial : StageTutorial
    {
        [Header("Placement Rules")]
        [SerializeField] private string placementRulesTitle;
        [SerializeField] private string placementRulesDescription;

        [Header("Front line Rules")]
        [SerializeField] private CanvasGroup frontLineGroup;

        [Header("Auto Movement Rules")]
        [SerializeField] private CanvasGroup autoMovementGroup;

        [Header("Front line Movement Rules")]
        [SerializeField] private CanvasGroup frontLineAdvanceGroup;

        [Header("End Turn Rules")]
        [SerializeField] private CanvasGroup endTurnGroup;

        [Header("Movement Rules")]
        [SerializeField] private CanvasGroup movementGroup;
        [SerializeField] private RectTransform cardPosition;

        [Header("Base Rules")]
        [SerializeField] private CanvasGroup baseGroup;

        [Header("Strenght Rules")]
        [SerializeField] private CanvasGroup strenghtGroup;

        [Header("Combat Rules")]
        [SerializeField] private string combatTitle;
        [SerializeField] private string combatDescription;

        private ServiceReference<PlayerCardVisualsController> handVisuals = new ServiceReference<PlayerCardVisualsController>();
        private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();
        private GameResultQueue resultQueue { get { return gameService.Reference.GameResultQueue; }}

        /// <summary>
        /// Tween that drives Time.timeScale down to 0 in OnCombat; kept so OnAutoMovementContinue
        /// and OnCombatContinue can kill it before tweening the scale back to 1, otherwise two
        /// tweens would write Time.timeScale at once.
        /// </summary>
        private Tweener timescaleTween;

        protected override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            // Only the local player's turn start opens the tutorial, but the attack listener has
            // no filter, so the first attack by either side triggers the combat step whenever it
            // happens.
            resultQueue.AddResultListener<TurnStarted>(ShowBaseRules, IsPlayerMe);
            resultQueue.AddResultListener<TileObjectAttacked>(OnCombat);
            // Groups start inactive and fully transparent so each later DOFade(1f, 0.4f) fades in
            // from alpha 0.
            frontLineGroup.gameObject.SetActive(false);
            frontLineGroup.alpha = 0f;
            frontLineAdvanceGroup.gameObject.SetActive(false);
            frontLineAdvanceGroup.alpha = 0f;
            movementGroup.gameObject.SetActive(false);
            movementGroup.alpha = 0f;
            baseGroup.gameObject.SetActive(false);
            baseGroup.alpha = 0f;
            strenghtGroup.gameObject.SetActive(false);
            strenghtGroup.alpha = 0f;
        }

        private bool IsPlayerMe(IPlayerResult gameResult)
        {
            return gameResult.Player.GetPlayerType() == PlayerType.LocalPlayer;
        }

        private void ShowBaseRules(TurnStarted gameResult)
        {
            // Removed with the same predicate it was added with, so the base rules show on the
            // first local turn only.
            resultQueue.RemoveResultListener<TurnStarted>(ShowBaseRules, IsPlayerMe);
            tutorialWidgets.TapToContinue(ContinueBaseRules);
            baseGroup.gameObject.SetActive(true);
            baseGroup.DOFade(1f, 0.4f);
        }

        private void ContinueBaseRules()
        {
            EndTutorialStep("Explains how to win", 1);
            // ShowFrontlineRules deactivates baseGroup, so it is called only once this fade-out
            // has completed.
            baseGroup.DOFade(0f, 0.4f).OnComplete(() =>
            {
                ShowFrontlineRules();
            });
        }

        private void ShowFrontlineRules()
        {
            baseGroup.gameObject.SetActive(false);
            tutorialWidgets.TapToContinue(ContinueFrontLineRules);
            frontLineGroup.gameObject.SetActive(true);
            frontLineGroup.DOFade(1f, 0.4f);
        }

        private void ContinueFrontLineRules()
        {
            EndTutorialStep("Explains the Placement rules", 2);
            frontLineGroup.DOFade(0f, 0.4f).OnComplete(() =>
            {
                ShowPlacementRules();
            });
        }
        
        private void ShowPlacementRules()
        {
            frontLineGroup.gameObject.SetActive(false);
            // This step waits for a spawn instead of a tap; any UnitSpawned result ends it, not
            // only the local player's, and OnPlacedFirstUnit hides the balloon.
            resultQueue.AddResultListener<UnitSpawned>(OnPlacedFirstUnit);
            tutorialWidgets.ShowBalloon(placementRulesTitle, placementRulesDescription, 338);
        }

        private void OnPlacedFirstUnit(UnitSpawned gameResult)
        {
            EndTutorialStep("Explains placing units", 3);
            resultQueue.RemoveResultListener<UnitSpawned>(OnPlacedFirstUnit);
            tutorialWidgets.HideBalloon();
            // The tap is armed after 0.5 s, while the panel below starts its 0.4 s fade after a 1
            // s delay, so it is fully visible about 1.4 s after the spawn.
            Routine.WaitForSeconds(0.5f, () =>
            {
                tutorialWidgets.TapToContinue(EndFrontLineAdvance);
            });
            frontLineAdvanceGroup.gameObject.SetActive(true);
            frontLineAdvanceGroup.DOFade(1f, 0.4f).SetDelay(1.0f);
        }

        private void EndFrontLineAdvance()
        {
            // SetUpdate(true) runs the fade on unscaled time, so it completes whatever
            // Time.timeScale is.
            frontLineAdvanceGroup.DOFade(0f, 0.4f).SetUpdate(true).OnComplete(ContinueFrontlineAdvance);
        }

        private void ContinueFrontlineAdvance()
        {
            EndTutorialStep("Explains the frontline", 4);
            frontLineAdvanceGroup.gameObject.SetActive(false);
            Routine.WaitForSeconds(0.1f, () =>
            {
                ShowEndTurn();
            });
        }

        private void ShowEndTurn()
        {
            // No player filter here: the first TurnStarted of either player after the panel
            // appears completes step 5.
            resultQueue.AddResultListener<TurnStarted>(EndTurnRules);
            endTurnGroup.gameObject.SetActive(true);
            endTurnGroup.DOFade(1f, 0.4f).SetDelay(1f);
        }

        private void EndTurnRules(TurnStarted result)
        {
            EndTutorialStep("Explains ending the turn", 5);
            resultQueue.RemoveResultListener<TurnStarted>(EndTurnRules);
            endTurnGroup.DOFade(0f, 0.4f).OnComplete(() =>
            {
                endTurnGroup.gameObject.SetActive(false);
            });
            // Auto-movement is explained during the local player's next turn, and only once a unit
            // advances in it (see OnAutoMovementStartTurn).
            resultQueue.AddResultListener<TurnStarted>(OnAutoMovementStartTurn, IsPlayerMe);
        }

        private void OnAutoMovementStartTurn(TurnStarted gameResult)
        {
            resultQueue.RemoveResultListener<TurnStarted>(OnAutoMovementStartTurn, IsPlayerMe);
            // Armed only after the local turn has started, so earlier advances are ignored; the
            // first TileObjectAdvanced after that, from any side, opens step 6.
            resultQueue.AddResultListener<TileObjectAdvanced>(OnAutoMovementStartMove);
        }

        /// <summary>
        /// onFinished arrives with the result and is not invoked here; it is passed on through the
        /// tap callback and invoked only in OnAutoMovementContinue.
        /// </summary>
        private void OnAutoMovementStartMove(TileObjectAdvanced gameResult, Action onFinished)
        {
            resultQueue.RemoveResultListener<TileObjectAdvanced>(OnAutoMovementStartMove);
			// Freezes scaled time at once; the fade-in below uses SetUpdate(true) because a tween
			// on scaled time would not advance while Time.timeScale is 0.
			Time.timeScale = 0f;
            tutorialWidgets.TapToContinue(() =>
            {
                EndTutorialStep("Explains Automovement", 6);
                OnAutoMovementContinue(onFinished);
            });
            autoMovementGroup.gameObject.SetActive(true);
            autoMovementGroup.DOFade(1f, 0.4f).SetUpdate(true);
        }

        private void OnAutoMovementContinue(Action onFinished)
        {
			autoMovementGroup.DOFade(0f, 0.4f).SetUpdate(true).OnComplete(() =>
			{
				autoMovementGroup.gameObject.SetActive(false);
			});
			// A combat pause tween may still be running; killing it stops it from pulling the
			// scale toward 0 while the tween below raises it.
			if (timescaleTween != null) {
				timescaleTween.Kill ();
			}
			// Raises Time.timeScale from its current value to 1 over one second of unscaled time.
			DOTween.To (() => Time.timeScale, x => Time.timeScale = x, 1, 1)
				.SetUpdate (true);
			// The ResultQueueFinished listener is added before onFinished is invoked, so a queue
			// finish that invoking it brings about is not missed.
			Routine.WaitForSeconds (1, () => {
				resultQueue.AddResultListener<ResultQueueFinished> (ShowStrengthRules);
				onFinished.Invoke ();
			});
        }

        private void ShowStrengthRules(ResultQueueFinished gameResult)
        {
            resultQueue.RemoveResultListener<ResultQueueFinished>(ShowStrengthRules);
            // Card 0 loses its highlight and is displayed at cardPosition while the next two
            // panels are up; ContinueMovementRules re-enables the highlight and reorders the hand.
            handVisuals.Reference.HandVisualsController.SetHighlightActive(0, false);
            handVisuals.Reference.HandVisualsController.DisplayCardAt(0, cardPosition);
            Routine.WaitForSeconds(0.5f, () =>
            {
                tutorialWidgets.TapToContinue(ContinueStrengthRules);
                movementGroup.gameObject.SetActive(true);
                movementGroup.DOFade(1f, 0.4f).SetUpdate(true);
            });
        }

        private void ContinueStrengthRules()
        {
            EndTutorialStep("Explains Strength Attribute", 7);
            // Step 7 closes movementGroup and hands over to ShowMovementRules, which opens
            // strenghtGroup; step 8 then closes that group.
            movementGroup.DOFade(0f, 0.4f).SetUpdate(true).OnComplete(()=>
                {
                    movementGroup.gameObject.SetActive(false);
                    ShowMovementRules();
                });
            
            
        }

        private void ShowMovementRules()
        {
            tutorialWidgets.TapToContinue(ContinueMovementRules);
            strenghtGroup.gameObject.SetActive(true);
            strenghtGroup.DOFade(1f, 0.4f).SetUpdate(true);
            
        }
        private void ContinueMovementRules()
        {
            EndTutorialStep("Explains Movement Attribute", 8);
            strenghtGroup.DOFade(0f, 0.4f).SetUpdate(true).OnComplete(()=>
                {
                    strenghtGroup.gameObject.SetActive(false);
                    handVisuals.Reference.HandVisualsController.SetHighlightActive(0, true);
                    handVisuals.Reference.HandVisualsController.ReorderCards(0, 0.3f);
                });
        }

        private void OnCombat(TileObjectAttacked gameResult, Action onFinished)
        {
            resultQueue.RemoveResultListener<TileObjectAttacked>(OnCombat);
			// Slows Time.timeScale to 0 over 0.1 s of unscaled time and stores the tween so both
			// resume paths can kill it.
			timescaleTween = DOTween.To (() => Time.timeScale, x => Time.timeScale = x, 0, 0.1f)
				.SetUpdate (true);
            // onFinished is invoked only when the balloon's callback runs OnCombatContinue.
            tutorialWidgets.ShowBalloon(combatTitle, combatDescription, -338, ()=> OnCombatContinue(onFinished));
        }

        private void OnCombatContinue(Action onFinished)
        {
            // The extra true argument is also passed on the last step of Stage2Tutorial.
            EndTutorialStep("Explains Combat", 9, true);
            tutorialWidgets.HideBalloon();
            // onFinished is invoked first; any pause tween is then killed and time rises back to 1
            // over one unscaled second.
            onFinished.Invoke();
			if (timescaleTween != null) {
				timescaleTween.Kill ();
			}
			DOTween.To (() => Time.timeScale, x => Time.timeScale = x, 1, 1)
				.SetUpdate (true);
        }
    }
}
