/*
 * Shows a "your turn" or "enemy turn" banner with sound whenever the game result queue reports a
 * turn start, and holds that result until the banner finishes. Setup runs as a chain: window
 * initialization hooks game start and end, game start registers the turn listener and the timer
 * handler, and game end removes the timer handler. One flag, shared by the turn handler, the tween
 * callback and the per-frame wait routine, lets only one banner play at a time.
 */
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Timers;
using Pelsara.UI.Widgets.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Gameplay
{
	public class TurnIndicator : MonoBehaviour, IOnWindowInitialized
	{
		[SerializeField]
		private Image yourTurnImage = null;

		[SerializeField]
		private Image enemyTurnImage = null;

		[SerializeField]
		private TimerDisplay timer = null;

		[SerializeField]
		private AudioContext playerTurnAudio = null;

		[SerializeField]
		private AudioContext enemyTurnAudio = null;

		private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();
		private ServiceReference<TimerService> timerService = new ServiceReference<TimerService>();

		private Action turnFinishTask;
		private bool turnAnimationIsPlaying = false;

		public void OnWindowInitialized(Window window)
		{
			gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
		}

		private void OnDestroy()
		{
			gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent -= OnGameTerminated;
		}

		private void OnGameInitialized()
		{
			GameResultQueue queue = gameService.Reference.GameResultQueue;
			queue.AddResultListener<TurnStarted>(OnTurnStarted);

			yourTurnImage.gameObject.SetActive(false);
			enemyTurnImage.gameObject.SetActive(false);

			timer.gameObject.SetActive(false);
			timerService.Reference.TurnTimerUpdated += OnTimerUpdate;
			OnTimerUpdate(timerService.Reference.RemainingTurnTime);
		}

		private void OnGameTerminated()
		{
			timerService.Reference.TurnTimerUpdated -= OnTimerUpdate;
		}

		private void OnTimerUpdate(TimeSpan timeSpan)
		{
			timer.Display();
		}

		private void OnTurnStarted(TurnStarted gameResult, Action finishTask)
		{
			timer.gameObject.SetActive(false);

			// If a banner is already playing, this turn shows none, but its finish task still
			// waits below for the running banner to end.
			if (!turnAnimationIsPlaying)
			{
				turnAnimationIsPlaying = true;
				ShowTurnStatus(gameResult.Player == gameService.Reference.LocalPlayer);
			}

			// Declared before assignment so the lambda can stop its own routine. The routine polls
			// every frame and calls finishTask once the flag clears.
			Routine finishTaskRoutine = null;
			finishTaskRoutine = Routine.Update(() =>
			{
				if (!turnAnimationIsPlaying)
				{
					finishTask();
					finishTaskRoutine.Stop();
				}
			});
		}

		private void ShowTurnStatus(bool isLocalPlayer)
		{
			Image turnImage = isLocalPlayer ? yourTurnImage : enemyTurnImage;
			AudioContext audioContext = isLocalPlayer ? playerTurnAudio : enemyTurnAudio;

			// The banner starts 180 local units above its resting position at zero and slides down
			// into place.
			float enterExitPositionOffSet = 180f;
			Vector3 localPositionEnterExit = Vector3.up * enterExitPositionOffSet;

			turnImage.gameObject.SetActive(true);
			audioContext.Play();

			turnImage.transform.localScale = Vector3.zero;
			turnImage.transform.localPosition = localPositionEnterExit;
			turnImage.color = new Color(1f, 1f, 1f, 0f);

			// Join starts a tween together with the previous one, so the intro lasts 0.7 s, the
			// longest of scale 0.3, move 0.7 and fade 0.3. Then comes a 0.9 s hold and a 0.3 s
			// fade and shrink, about 1.9 s in all before the callback.
			DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
			sequence.Append(turnImage.transform.DOScale(Vector3.one, 0.3f).SetEase(DG.Tweening.Ease.OutSine));
			sequence.Join(turnImage.transform.DOLocalMove(Vector3.zero, 0.7f).SetEase(DG.Tweening.Ease.OutSine));
			sequence.Join(turnImage.DOFade(1f, 0.3f).SetEase(DG.Tweening.Ease.InCirc));
			sequence.AppendInterval(0.9f);
			sequence.Append(turnImage.DOFade(0f, 0.3f));
			sequence.Join(turnImage.transform.DOScale(Vector3.zero, 0.3f));
			sequence.AppendCallback(() =>
			{
				turnImage.gameObject.SetActive(false);
				OnTurnAnimationFinished();
			});
			sequence.Play();
		}

		private void OnTurnAnimationFinished()
		{
			turnAnimationIsPlaying = false;
		}
	}
}
