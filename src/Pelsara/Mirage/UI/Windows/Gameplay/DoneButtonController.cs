/*
 * Drives the end-turn button's text, colours and interactivity. Game start resets the flags, hides
 * the button and subscribes to turn, timer and result-queue events. Each handler updates
 * playerHasTime, localPlayerTurn and noOneHasTurn, and most of them call UpdateButtonState, which
 * maps the flags and the game's current options to a ButtonState. ChangeButtonState applies a
 * state only when it differs from the current one, through ShowButton, which tweens colours with
 * DOTween. A click ends the turn through the game service and switches to EnemyTurn at once.
 */
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Timers;
using DG.Tweening;
using Pelsara.Framework.Core;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
	[RequireComponent(typeof(Button))]
	public class DoneButtonController : MonoBehaviour, IOnWindowInitialized
	{
		/// <summary>
		/// Only Actions and NoActions make the button interactive; every other state shows it
		/// disabled.
		/// </summary>
		public enum ButtonState
		{
			Actions,
			ActionsNonInteractive,
			NoActions,
			NoButton,
			EnemyTurn,
			YourTurn
		}

		/// <summary>
		/// Assigned in OnWindowInitialized; the last window initialized replaces any earlier one.
		/// </summary>
		public static DoneButtonController instance;
		
		[SerializeField] private Button button;
		[SerializeField] private Image buttonLineSprite;
		[SerializeField] private Image buttonFillSprite;
		[SerializeField] private TextMeshProUGUI text;

		[SerializeField] private string yourTurnLocalizationKey;
		[SerializeField] private string enemyTurnLocalizationKey;
		[SerializeField] private string endTurnLocalizationKey;

		[SerializeField] private Color yourTurnFillColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color yourTurnLineColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color enemyTurnFillColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color enemyTurnLineColor = new Color(1, 1, 1, 1);

		[SerializeField] private Color actionsLeftFillColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color actionsLeftLineColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color actionsDisabledFillColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color actionsDisabledLineColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color noActionsLeftFillColor = new Color(1, 1, 1, 1);
		[SerializeField] private Color noActionsLeftLineColor = new Color(1, 1, 1, 1);

		public bool ShowButtonWhenActionsLeft
		{
			get => showButtonWhenActionsLeft;
			set => showButtonWhenActionsLeft = value;
		}

		public bool ShowButtonWhenRecycleLeft
		{
			get => showButtonWhenRecycleLeft;
			set => showButtonWhenRecycleLeft = value;
		}

		private ServiceReference<IGameService> gameService;
		private ServiceReference<TimerService> timerService;
		private ServiceReference<ILocalizationService> localizationService;
		
		/// <summary>
		/// noOneHasTurn stays true from game start until the first TurnStarted, which keeps the
		/// button in NoButton.
		/// </summary>
		private bool playerHasTime, localPlayerTurn, noOneHasTurn;
		private ButtonState buttonState;

		private bool showButtonWhenActionsLeft = true;
		private bool showButtonWhenRecycleLeft = true;
		
		
		/// <summary>
		/// White with zero alpha. It is used for NoButton and as the line colour whenever the
		/// button is not interactive.
		/// </summary>
		private Color hiddenColor = new Color(1,1,1,0);
		
		public void OnWindowInitialized(Window window)
		{
			instance = this;
			
			gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
			button.onClick.AddListener(OnButtonClick);
		}

		private void OnDestroy()
		{
			gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent -= OnGameTerminated;
		}
		
		private void OnGameInitialized()
		{
			showButtonWhenActionsLeft = true;
			showButtonWhenRecycleLeft = true;
			localPlayerTurn = false;
			playerHasTime = false;
			noOneHasTurn = true;

			// HideButtonInstantly sets buttonState to NoButton directly, so a later
			// ChangeButtonState(NoButton) returns early instead of tweening.
			HideButtonInstantly();
			
			gameService.Reference.OnLocalPlayerEndTurnEvent += OnTurnEnded;
			timerService.Reference.LocalPlayerTimerStarted += OnTurnTimerStarted;
			timerService.Reference.LocalPlayerTimerEnded += OnTurnTimerEnded;
			timerService.Reference.LocalPlayerTimerExtended += OnTurnTimerExtended;

			GameResultQueue queue = gameService.Reference.GameResultQueue;
			queue.AddResultListener<TurnStarted>(OnTurnStarted);
			queue.AddResultListener<ResultQueueStarted>(OnResultQueueStarted);
			queue.AddResultListener<ResultQueueFinished>(OnResultQueueFinished);
		}

		
		private void OnGameTerminated()
		{
			gameService.Reference.OnLocalPlayerEndTurnEvent -= OnTurnEnded;
			timerService.Reference.LocalPlayerTimerStarted -= OnTurnTimerStarted;
			timerService.Reference.LocalPlayerTimerEnded -= OnTurnTimerEnded;
			timerService.Reference.LocalPlayerTimerExtended -= OnTurnTimerExtended;
		}

		private void OnTurnStarted(TurnStarted gameResult)
		{
			// Time is assumed for the local player at turn start and cleared for the opponent's
			// turn.
			playerHasTime = gameResult.Player == gameService.Reference.LocalPlayer;
			localPlayerTurn = playerHasTime;
			noOneHasTurn = false;
			// YourTurn is applied first. UpdateButtonState then keeps it while the result queue is
			// playing on the local turn, and otherwise replaces it.
			ChangeButtonState(ButtonState.YourTurn);

			UpdateButtonState();
		}
		
		private void OnTurnTimerStarted()
		{
			// Timer start and extension only set the flag; the next UpdateButtonState call picks
			// it up.
			playerHasTime = true;
		}

		private void OnTurnTimerExtended()
		{
			playerHasTime = true;
		}
		private void OnTurnTimerEnded()
		{
			playerHasTime = false;
			UpdateButtonState();
		}

		private void OnTurnEnded()
		{
			playerHasTime = false;
			localPlayerTurn = false;
			UpdateButtonState();
		}

		private void OnButtonClick()
		{
			StatusWindow.Show(gameService.Reference.EndTurn(), false, 3f);
			// The button switches to EnemyTurn straight away, without waiting for the end-turn
			// promise to settle.
			ChangeButtonState(ButtonState.EnemyTurn);
		}
		
		private void OnResultQueueStarted(ResultQueueStarted gameResult)
		{
			UpdateButtonState();
		}
		
		private void OnResultQueueFinished(ResultQueueFinished gameResult)
		{
			// After the queue drains, whose turn it is comes from the active player rather than
			// from the last TurnStarted.
			localPlayerTurn = gameService.Reference.ActivePlayer == gameService.Reference.LocalPlayer;
			UpdateButtonState();
		}

		public void UpdateButtonState()
		{
			if (noOneHasTurn)
			{
				ChangeButtonState(ButtonState.NoButton);
			}
			else if (!localPlayerTurn)
			{
				ChangeButtonState(ButtonState.EnemyTurn);
			}
			else
			{
				// While the queue plays on the local turn, YourTurn is kept and any other state
				// becomes ActionsNonInteractive.
				if (gameService.Reference.GameResultQueue.IsPlaying)
				{
					if (buttonState != ButtonState.YourTurn)
					{
						ChangeButtonState(ButtonState.ActionsNonInteractive);
					}
				}
				else
				{
					// With no time left or no options available, the button shows as end-turn but
					// stays disabled.
					if (!playerHasTime || gameService.Reference.Options == null)
					{
						ChangeButtonState(ButtonState.ActionsNonInteractive);
					}
					else
					{
						bool hasActions = gameService.Reference.Options.HasOptions;
						bool hasRecycle = gameService.Reference.Options.HasRecycleOptions;
						
						// With both flags true, the button is Actions if any action or recycle
						// remains, otherwise NoActions. For example, with
						// showButtonWhenActionsLeft false, hasActions true gives YourTurn, while
						// hasActions false gives NoActions even when recycle options exist.
						if (showButtonWhenActionsLeft && showButtonWhenRecycleLeft)
						{
							ChangeButtonState(hasActions || hasRecycle ? ButtonState.Actions : ButtonState.NoActions);
						}
						else if (!showButtonWhenActionsLeft && showButtonWhenRecycleLeft)
						{
							ChangeButtonState(hasActions ? ButtonState.YourTurn : ButtonState.NoActions);	
						}
						else if (showButtonWhenActionsLeft && !showButtonWhenRecycleLeft)
						{
							ChangeButtonState(hasRecycle ? ButtonState.YourTurn : ButtonState.NoActions);
						}
						else
						{
							ChangeButtonState(hasActions || hasRecycle ? ButtonState.YourTurn : ButtonState.NoActions);
						}
					}
				}
			}
		}

		public void ChangeButtonState(ButtonState state)
		{
			// The early return keeps repeated updates from restarting tweens.
			if (buttonState == state)
			{
				return;
			}

			switch (state)
			{
				case ButtonState.Actions: ShowButton(true, endTurnLocalizationKey, actionsLeftLineColor, actionsLeftFillColor); break;
				case ButtonState.NoActions: ShowButton(true, endTurnLocalizationKey, noActionsLeftLineColor, noActionsLeftFillColor); break;
				case ButtonState.ActionsNonInteractive: ShowButton(false, endTurnLocalizationKey, actionsDisabledLineColor, actionsDisabledFillColor); break;
				case ButtonState.YourTurn: ShowButton(false, yourTurnLocalizationKey, yourTurnLineColor, yourTurnFillColor); break;
				case ButtonState.EnemyTurn: ShowButton(false, enemyTurnLocalizationKey, enemyTurnLineColor, enemyTurnFillColor); break;
				case ButtonState.NoButton: ShowButton(false, null, hiddenColor, hiddenColor); break;
			}

			buttonState = state;
		}

		private void ShowButton(bool interactable, string localizationKey, Color lineColor, Color fillColor)
		{
			// When the button turns interactive, line, fill and text flash to white for 0.1
			// seconds. When the line flash completes the text is swapped, then all three tween to
			// their targets over 0.4 seconds. Otherwise the text changes at once and the colours
			// tween directly.
			if (button.interactable != interactable && interactable)
			{
				// DOKill stops running colour tweens first so an earlier transition cannot
				// overwrite the new target.
				buttonLineSprite.DOKill();
				buttonLineSprite.DOColor(Color.white, 0.1f).OnComplete(() =>
				{
					text.text = localizationKey != null ? localizationService.Reference.GetString(localizationKey) : string.Empty;
				
					buttonLineSprite.DOColor(interactable ? lineColor : hiddenColor, 0.4f);
				});
				
				buttonFillSprite.DOKill();
				buttonFillSprite.DOColor(Color.white, 0.1f).OnComplete(() => 
				{
					buttonFillSprite.DOColor(fillColor, 0.4f);
				});
				
				text.DOKill();
				text.DOColor(Color.white, 0.1f).OnComplete(() => 
				{
					text.DOColor(lineColor, 0.4f);
				});
			}
			else
			{
				text.text = localizationKey != null ? localizationService.Reference.GetString(localizationKey) : string.Empty;

				buttonLineSprite.DOKill();
				buttonLineSprite.DOColor(interactable ? lineColor : hiddenColor, 0.4f);
				
				buttonFillSprite.DOKill();
				buttonFillSprite.DOColor(fillColor, 0.4f);
				
				text.DOKill();
				text.DOColor(lineColor, 0.4f);
			}
			
			// Interactivity changes immediately, before any colour tween completes.
			button.interactable = interactable;
		}

		/// <summary>
		/// Sets colours directly without tweens and leaves button.interactable unchanged.
		/// </summary>
		private void HideButtonInstantly()
		{
			buttonState = ButtonState.NoButton;
			buttonLineSprite.color = hiddenColor;
			buttonFillSprite.color = hiddenColor;
			text.color = hiddenColor;
			text.text = string.Empty;
		}
	}
}
