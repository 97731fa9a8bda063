/*
 * Shows a confirm popup with a title, message, action label and optional gold and wildcard costs,
 * then runs a confirm or cancel callback after its closing animation. Cleanup resets the popup to
 * a hidden, transparent start state at init and after each close, and Show animates from that
 * state. The action button keeps the confirm callback, while the close and back buttons drop it so
 * that only the cancel callback runs.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
	public class PopupCardActionCostGUI: MonoBehaviour, IOnWindowInitialized, IOnBackButtonPressed
	{
		[SerializeField]
		private TextMeshProUGUI titleText = null;

		[SerializeField]
		private TextMeshProUGUI messageLabel = null;

		[SerializeField]
		private Button closeButton = null;

		[SerializeField]
		private Button actionButton = null;

		[SerializeField]
		private TextMeshProUGUI actionLabelText = null;

		[SerializeField]
		private Image background = null;

		[SerializeField]
		private RectTransform popupRectTransform = null;

		[SerializeField]
		private CanvasGroup popupCanvasGroup = null;

		[SerializeField]
		private SingleCostDisplayGUI goldCostDisplayGUI = null;
		[SerializeField]
		private SingleCostDisplayGUI wildcardCostDisplayGUI = null;
		private readonly ServiceReference<IResourceService> resourceService;

		[SerializeField]
		private ButtonHighlightSubPrefab highlightSubPrefab;

		private Action callbackAction;

		private Action cancelCallback;


		public void OnWindowInitialized(Window window)
		{
			closeButton.onClick.AddListener(OnClickClose);
			actionButton.onClick.AddListener(OnClickAction);
			gameObject.SetActive(false);
			Cleanup();
		}


		/// <summary>
		/// A cost of -1 is the default. The action highlight pulses only when both held amounts
		/// meet both costs: a wildcard cost of 2 with 1 held gives no pulse, while the -1 defaults
		/// pulse for any non-negative amounts.
		/// </summary>
		public void Show(string title,
								string message,
								string buttonLabel,
								Action onConfirmCallback,
								Action onCancelCallback = null,
								bool animated = true,
								int goldCost = -1,
			                    int wildcardCost = -1)
		{
			titleText.text = title;
			messageLabel.text = message;
			actionLabelText.text = buttonLabel;
			callbackAction = onConfirmCallback;
			cancelCallback = onCancelCallback;

			goldCostDisplayGUI.Show(goldCost);
			wildcardCostDisplayGUI.Show(wildcardCost);

			gameObject.SetActive(true);

			Tweener bgTween = background.DOColor(new Color(0, 0, 0, 0.8f), 0.2f);
			Tweener popupPosTween = popupRectTransform.DOAnchorPosY(0, 0.5f)
				.SetEase(Ease.OutCirc);
			Tweener popupAlphaTween = popupCanvasGroup.DOFade(1, 0.3f)
				.SetDelay(0.2f);

			// Complete jumps each tween to its end, skipping the alpha tween's 0.2 s delay, so the
			// popup appears at once.
			if (!animated)
			{
				bgTween.Complete();
				popupPosTween.Complete();
				popupAlphaTween.Complete();
			}

			int wildcardAmount = resourceService.Reference.GetAmount<WildCard>();
			int goldAmount = resourceService.Reference.GetAmount<Gold>();

			bool shouldPulse = wildcardAmount >= wildcardCost && goldAmount >= goldCost;

			highlightSubPrefab.Instance.TogglePulse(shouldPulse);
		}


		private void Hide(bool animated = true)
		{
			Tweener bgTween = background.DOColor(new Color(0, 0, 0, 0), 0.2f);
			// Callbacks fire only when this 0.5 s slide to y -100 finishes, and Cleanup then hides
			// the object.
			Tweener popupPosTween = popupRectTransform.DOAnchorPosY(-100, 0.5f)
				.SetEase(Ease.InCirc)
				.OnComplete(() =>
				{
					DispatchCallback();
					Cleanup();
				});
			Tweener popupAlphaTween = popupCanvasGroup.DOFade(0, 0.3f)
				.SetDelay(0.2f);

			if (!animated)
			{
				bgTween.Complete();
				popupPosTween.Complete();
				popupAlphaTween.Complete();
			}
		}
		
		
		/// <summary>
		/// Confirm wins when it is set, otherwise cancel runs; both are cleared so that a later
		/// close cannot replay them.
		/// </summary>
		private void DispatchCallback()
		{
			if (callbackAction == null)
			{
				cancelCallback.Dispatch();
			}
			else
			{
				callbackAction.Dispatch();
			}

			callbackAction = null;
			cancelCallback = null;
		}


		private void Cleanup()
		{
			background.color = new Color(0, 0, 0, 0);
			// Show only tweens to y 0, so this y 100 offset is the start point of the next open.
			popupRectTransform.anchoredPosition = new Vector2(0, 100);
			popupCanvasGroup.alpha = 0;
			titleText.text = string.Empty;
			messageLabel.text = string.Empty;
			
			goldCostDisplayGUI.gameObject.SetActive(false);
			wildcardCostDisplayGUI.gameObject.SetActive(false);
			
			gameObject.SetActive(false);
		}

		
		private void OnClickAction()
		{
			Hide();
		}

		private void OnDestroy()
		{
			closeButton.onClick.RemoveAllListeners();
			actionButton.onClick.RemoveAllListeners();
		}


		private void OnClickClose()
		{
			// make sure callback isn't called
			callbackAction = null;
			Hide();
		}

		
		public void OnBackButtonPressed() {
			OnClickClose();
		}
	}
}
