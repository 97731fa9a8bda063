/*
 * Detail window for one collection card, showing its faction and rarity labels, its kingdom icon
 * and a paged panel of its levels, and hosting the card action GUIs found among its children. The
 * static Show reaches the instance stored at initialization, sets the card, displays it animated
 * and opens the window. While a card action runs, the back button is locked and the panel jumps to
 * the card's level page; on completion the card is read again from the collection manager and
 * redisplayed. The window records the last other window shown on its layer, and the back button
 * returns there.
 */
using Pelsara.Framework.Localization;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.UI.Windows.Collection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
	public class CardInfoWindow : Window, IOnWindowInitialized, IOnBackButtonPressed
	{
		/// <summary>
		/// Assigned in OnWindowInitialized; the static Show depends on it.
		/// </summary>
		private static CardInfoWindow window;

		private ServiceReference<MultiplayerService> multiplayerService;
		private ServiceReference<VisualsManager> visualsManager;
		private ServiceReference<ICardConfigManager> cardConfigManager;
		private ServiceReference<ICardCollectionManager> collectionManager;
		private ServiceReference<IResourceService> resourceService;
		private ServiceReference<ILocalizationService> localization;

		[SerializeField]
		private TextButtonSubPrefab backButton;
		
		[SerializeField]
		private Transform cardHighlightTransform;
		
		[SerializeField]
		private CardInfoCollectionPanel cardsPanel;
		
		[SerializeField]
		private TextMeshProUGUI factionLabel;
		
		[SerializeField]
		private TextMeshProUGUI rarityLabel;
		
		[SerializeField]
		private Image kingdomIcon;
		
		[SerializeField] 
		private string factionKey;
		
		[SerializeField] 
		private string rarityKey;
		
		[SerializeField]
		private float cardSizeMultiplier = 1.4f;
		
		
		private BaseCardActionGUI[] cardActionsGUIs;
		
		private CollectionCard displayedCard;
		private CollectionCard fusedDisplayedCard;

		/// <summary>
		/// Updated by OnShowWindow; the back button reopens this window.
		/// </summary>
		private IWindow previousWindow;
		
		public void OnWindowInitialized(Window targetWindow)
		{
			window = (CardInfoWindow)targetWindow;

			// Passing true includes inactive children, so hidden action GUIs are wired as well.
			cardActionsGUIs = GetComponentsInChildren<BaseCardActionGUI>(true);
			
			backButton.Instance.Button.onClick.AddListener(() => windowService.Reference.Open(previousWindow));

			for (int i = 0; i < cardActionsGUIs.Length; i++)
			{
				cardActionsGUIs[i].OnCardActionStarted += OnCardActionStarted;
				cardActionsGUIs[i].OnCardActionCompleted += OnCardActionCompleted;
			}

			// Subscribed once at initialization, so every later window shown through the service
			// passes through OnShowWindow.
			windowService.Reference.OnShowWindowEvent += OnShowWindow;
		}

		private void OnShowWindow(IWindow window)
		{
			// Skips this window and windows on other layers; for example, opening this window from
			// another window on the same layer stores that window.
			if (window != this && window.Layer == Layer)
			{
				previousWindow = window;
			}
		}
		
		public static void Show(CollectionCard collectionCard)
		{		
			window.Initialize(collectionCard);
			window.Display(true);
			window.Open();
		}

		private void OnCardActionStarted()
		{
			backButton.Instance.Button.interactable = false;
			
			// Pages are zero-based while levels start at 1, so level 3 goes to page 2.
			cardsPanel.GoToPage(displayedCard.Level - 1, false);
		}

		private void OnCardActionCompleted(bool successfull)
		{
			backButton.Instance.Button.interactable = true;
			
			// Fetches the card again by CardId so the display reflects the action's result;
			// Display(false) then jumps to the page without the reveal animation.
			UpdateCard();
			Display(false);
		}

		private void Initialize(CollectionCard collectionCard)
		{
			displayedCard = collectionCard;

			cardsPanel.Card = collectionCard;
		}

		public void Display(bool animated = false)
		{
			Rarity cardRarity = displayedCard.Rarity;
			
			// Wraps the upper-cased localized rarity name in a rich-text color tag, taking the
			// color from CardTemplate.RarityColors.
			string rarity = string.Format("<color={0}>{1}</color>",
			                              CardTemplate.RarityColors[cardRarity],
			                              localization.Reference.GetString("rarity-" + cardRarity).ToUpper());
			
			string faction = localization.Reference.GetString(factionKey);
			string rarityString = localization.Reference.GetString(rarityKey);
			
			// factionKey and rarityKey resolve to format strings whose {0} receives the kingdom
			// short name (key "kingdomshort-" plus the lowercased kingdom) and the colored rarity.
			factionLabel.text = string.Format(faction, localization.Reference.GetString("kingdomshort-" + displayedCard.Kingdom.ToString().ToLower()).ToUpper());
			rarityLabel.text  = string.Format(rarityString, rarity);
			
			
			kingdomIcon.sprite = displayedCard.Kingdom.GetVisuals().SmallIcon;
			
			cardHighlightTransform.localScale = Vector3.one * cardSizeMultiplier;

			if (animated)
			{
				// An animated display resets the panel and runs its full display; otherwise it
				// jumps straight to the level page.
				cardsPanel.Reset();
				cardsPanel.Display();
			}
			else
			{
				cardsPanel.GoToPage(displayedCard.Level - 1, false);
			}

			UpdateAvailableAction();
		}
		
		private void UpdateCard()
		{
			displayedCard = collectionManager.Reference.GetCard(displayedCard.CardId);
		}
		
		public void UpdateAvailableAction()
		{
			for (int i = 0; i < cardActionsGUIs.Length; i++)
			{
				cardActionsGUIs[i].Initialize(displayedCard);
			}
		}
		
		public void OnBackButtonPressed()
		{
			// Ignores the hardware back button while a card action has the back button disabled.
			if (backButton.Instance.Button.IsInteractable())
			{
				backButton.Instance.Button.onClick.Invoke();
			}
		}
	}
}
