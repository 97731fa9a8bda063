/*
 * BaseCardActionGUI is the abstract base for a card action panel. Subclasses decide through
 * ShouldBeDisplayed whether the panel is visible for the current card, and they handle clicks on
 * the action button. The base attaches that click handler when the window initializes, fades the
 * panel in and out through its CanvasGroup, reads the wildcard count when the display refreshes,
 * and raises the action started and completed events for listeners.
 */
namespace Pelsara.Mirage.UI.Windows
{
	using DG.Tweening;
	using Pelsara.Framework.Core.ServiceLocator;
	using Pelsara.Framework.UserInterface;
	using Pelsara.Mirage.UI.Windows.Collection;
	using System;
	using Pelsara.Mirage.Client.Cards;
	using Pelsara.Mirage.Resources;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(CanvasGroup))]
	public abstract class BaseCardActionGUI : MonoBehaviour, IOnWindowInitialized
	{
		#region Fields
		protected ServiceReference<IResourceService> resourceService = new ServiceReference<IResourceService>();
		protected ServiceReference<Client.ICardCollectionManager> collectionManager = new ServiceReference<Client.ICardCollectionManager>();
		[SerializeField] protected Image fuseBarFill;
		[SerializeField] protected Image wildcardBarFill;
		[SerializeField] protected TextMeshProUGUI fuseBarText;
		[SerializeField] protected float fuseBarWidth;
		[SerializeField] protected CanvasGroup actionButtonCanvasGroup;
		[SerializeField] protected Button actionButton;
		[SerializeField] protected ButtonHighlightSubPrefab highlightSubPrefab;
		[SerializeField] protected PopupCardActionCostGUI popupCardActionCostGUI;
		[SerializeField] protected CardInfoWindow cardInfoWindow;
		[SerializeField] protected CardFuseAnimatorController cardFuseAnimatorController;
		[SerializeField] protected CardInfoCollectionPanel panel;
		[SerializeField] private CanvasGroup canasGroup;
		protected CollectionCard card;
		protected int wildcardsCount;
		#endregion

		#region Properties

		protected abstract bool ShouldBeDisplayed { get; }

		#endregion

		#region Events

		public event Action OnCardActionStarted;
		public event Action<bool> OnCardActionCompleted;

		#endregion

		#region IOnWindowInitialize
		public void OnWindowInitialized(Window window)
		{
			// The click goes to the subclass's OnClickOnActionButton; the highlight sub-prefab is
			// instantiated once here.
			this.actionButton.onClick.AddListener(OnClickOnActionButton);
			this.highlightSubPrefab.Instantiate();
		}
		#endregion

		#region Monobehaviour
		private void OnDestroy()
		{
			// Clears every listener on the action button, not only the one added in
			// OnWindowInitialized.
			this.actionButton.onClick.RemoveAllListeners();
		}
		#endregion

		#region Methods
		/// <summary>
		/// The order matters: with the base Clear, the panel is hidden at alpha 0 before visibility
		/// is decided, so a displayed panel always fades in from zero. UpdateDisplay runs only for
		/// a visible panel.
		/// </summary>
		public void Initialize(CollectionCard targetCard)
		{
			this.Clear();
			this.card = targetCard;
			this.ToggleActivation(ShouldBeDisplayed);
			if(!this.ShouldBeDisplayed) return;
			this.UpdateDisplay();
		}

		#region Protected Methods
		/// <summary>
		/// Through Initialize, the base Clear has already deactivated the object, so only the
		/// fade-in branch acts; the fade-out branch matters when a subclass calls this with the
		/// panel already showing.
		/// </summary>
		protected void ToggleActivation(bool shouldBeDisplayed)
		{
			if(shouldBeDisplayed)
			{
				if(!this.gameObject.activeSelf)
				{
					this.gameObject.SetActive(true);
					this.canasGroup.DOFade(1f, 0.5f);
				}
			}
			else
			{
				if(this.gameObject.activeSelf)
				{
					// The object is deactivated only when the half-second fade finishes, so it
					// stays visible while fading out.
					this.canasGroup.DOFade(0f, 0.5f).OnComplete(() => { this.gameObject.SetActive(false); });
				}
			}
		}
		#endregion

		protected abstract void OnClickOnActionButton();

		protected virtual void Clear()
		{
			this.canasGroup.alpha = 0;
			this.gameObject.SetActive(false);
		}

		protected virtual void UpdateDisplay()
		{
			this.actionButtonCanvasGroup.DOFade(1f, 0.5f);
			// The wildcard count is read again on every refresh, so subclasses see the current
			// amount after an action.
			this.wildcardsCount = resourceService.Reference.GetAmount<WildCard>();
		}

		protected void StartAction()
		{
			this.OnCardActionStarted.Dispatch();
		}

		protected void CompleteAction(bool success)
		{
			this.OnCardActionCompleted.Dispatch(success);
		}
		#endregion
	}
}
