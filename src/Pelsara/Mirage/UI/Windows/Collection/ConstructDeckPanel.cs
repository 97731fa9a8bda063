/*
 * Shows the cards of a deck in fixed slot positions and animates how the deck changed since the
 * last Display. A card added through ChangedCard drops into its slot while its neighbours slide
 * over, and a card picked out by drag makes the cards after it close the gap. Initialize
 * subscribes to the drag selector, OnGameSceneStart creates one slot per deck size, and both must
 * run before Display. Selecting a card raises a large copy above its slot. That copy is then
 * returned, dragged away through the window's pointer, or put back with ReturnDraggedCard.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.Gameplay;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Generic;
using Pelsara.Mirage.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class ConstructDeckPanel : MonoBehaviour, IOnGameSceneStart
	{
		
		private ServiceReference<ICardCollectionManager> cardCollectionManager;
		private ServiceReference<ICardConfigManager> cardConfigManager;
		private ServiceReference<IWindowService> windowService;
		private ServiceReference<VisualsManager> visualsManager;

		[SerializeField]
		private LayoutGroup layoutGroup;

		[SerializeField]
		private GameObject prefabObject;

		[SerializeField]
		private GameObject slotPreview;

		[SerializeField]
		private Text cardAmountText;

		[SerializeField]
		private Color rightAmountColor;

		[SerializeField]
		private Color wrongAmountColor;

		[SerializeField]
		private DragSelector dragSelector;

		[SerializeField]
		private Image kingdomImage;

		[SerializeField]
		private Image[] backgroundImages;

		/// <summary>
		/// Card id set before the next Display so that card gets the drop-in animation; Display
		/// clears it again.
		/// </summary>
		public string ChangedCard
		{
			set
			{
				changedCard = value;
			}
		}

		private List<CollectionCard> cardsInDeck;

		private List<DeckCardVisualizer> deckCards;

		private List<Transform> slotPositions;

		private CardVisuals selectedCardVisuals;

		/// <summary>
		/// Index from the last select event, kept even when it is outside the deck;
		/// ReturnDraggedCard relies on it.
		/// </summary>
		private int selectedIndex;
		private int newIndex = -1;
		/// <summary>
		/// Set when a card is picked for dragging; -1 means no removal animation is pending.
		/// </summary>
		private int removedIndex = -1;
		private string changedCard = string.Empty;

		private Sequence cardSequence;

		private DeckEditWindow deckEditWindow;

		public void Initialize(DeckEditWindow window)
		{
			deckEditWindow = window;
			dragSelector.OnClickItemEvent += OnClickItem;
			dragSelector.OnSelectItemEvent += OnSelectItem;
			dragSelector.OnDeselectItemEvent += OnDeselectItem;
			dragSelector.OnItemPickedEvent += OnItemPicked;
		}

		/// <summary>
		/// Each slot is a clone of slotPreview under the same parent; its local position is later
		/// used as the target for the deck card of the same sibling index.
		/// </summary>
		public void OnGameSceneStart()
		{
			int deckSize = GeneralConfig.GetDeckSize();
			dragSelector.SetNumberOfItems(deckSize);
			slotPositions = new List<Transform>();
			for (int i = 0; i < deckSize; i++)
			{
				GameObject slot = Instantiate(slotPreview);
				slot.transform.SetParent(slotPreview.transform.parent, false);
				slot.SetActive(true);
				slotPositions.Add(slot.transform);
			}
		}

		public void Display(DeckTemplate deckTemplate)
		{
			// The layout is rebuilt first so the slot positions read in DeckCardCreated are
			// current.
			LayoutRebuilder.ForceRebuildLayoutImmediate(slotPreview.transform.parent as RectTransform);
			cardAmountText.text = string.Format("{0} / {1}", deckTemplate.Count, GeneralConfig.GetDeckSize());
			// The count is shown as "count / deck size", in the right colour only when the deck is
			// exactly full.
			cardAmountText.color = deckTemplate.Count == GeneralConfig.GetDeckSize() ? rightAmountColor : wrongAmountColor;

			cardsInDeck = new List<CollectionCard>();
			for (int i = 0; i < deckTemplate.CardIds.Count; i++)
			{
				cardsInDeck.Add(cardCollectionManager.Reference.GetCard(deckTemplate.CardIds[i]));
			}

			// Sorting by cost and then name fixes the order, so newIndex and the slot indices line
			// up with the displayed cards.
			cardsInDeck = cardsInDeck.Sort(CardElement.Cost, CardElement.Name);

			newIndex = -1;
			for (int i = 0; i < cardsInDeck.Count; i++)
			{
				if (cardsInDeck[i].CardId == changedCard)
				{
					newIndex = i;
					break;
				}
			}

			changedCard = string.Empty;

			List<IVisualizableAsCard> cards = cardsInDeck.Select(card => (IVisualizableAsCard)card).ToList();
			// A sequence still running is jumped to its end before the cards are repopulated, so
			// old tweens do not fight the new ones.
			if (cardSequence != null)
			{
				cardSequence.Complete();
			}
			cardSequence = DOTween.Sequence();
			deckCards = layoutGroup.Populate<IVisualizableAsCard, DeckCardVisualizer>(cards, prefabObject, DeckCardCreated, true);
			cardSequence.Play();
			// The removal animation applies to only one Display, the first after the pick.
			removedIndex = -1;
			kingdomImage.sprite = deckTemplate.Kingdom.GetVisuals().Icon;
			for (int i = 0; i < backgroundImages.Length; i++)
			{
				backgroundImages[i].color = deckTemplate.Kingdom.GetVisuals().DeckColor;
			}
		}

		/// <summary>
		/// Called for each card as the layout is populated; the sibling index is the card's slot. A
		/// pending removal takes precedence over an added card. With neither, the card simply snaps
		/// to its slot.
		/// </summary>
		private void DeckCardCreated(DeckCardVisualizer deckCard)
		{
			int index = deckCard.transform.GetSiblingIndex();
			deckCard.transform.localPosition = slotPositions[index].localPosition;
			Vector3 startPosition = deckCard.transform.localPosition;
			if (newIndex == -1 && removedIndex == -1)
			{
				return;
			}
			if (removedIndex != -1)
			{
				// Cards at or after the removed index slide back from the next slot. With
				// removedIndex 3, the card at index 3 has offset 1, starts at slot 4 and is
				// delayed 0.1 + 0.025 = 0.125 s. The card at index 0 has offset -2 and is delayed
				// |-0.05 + 0.1| = 0.05 s; it tweens from its own position, so it does not move.
				float offset = index + 1 - removedIndex;
				if (offset > 0)
				{
					startPosition = slotPositions[index + 1].localPosition;
				}
				offset *= 0.025f;
				offset += 0.1f;
				deckCard.Fade(0.3f, 1, 0.1f);
				cardSequence.Insert(Mathf.Abs(offset), deckCard.transform.DOLocalMove(startPosition, 0.2f).From());
				return;
			}

			if (index == newIndex)
			{
				deckCard.SetAlpha(0);
				deckCard.Fade(0.3f, 1, 0.1f);
				cardSequence.Insert(0f, deckCard.transform.DOLocalMove(deckCard.transform.localPosition + Vector3.up * 280, 0.6f).From().SetEase(Ease.InOutBack));
			}
			else
			{
				// Cards after the new one come from the slot before theirs and stagger by
				// distance. With newIndex 2, the card at index 5 starts at slot 4 after 0.075 s,
				// and cards before the new one tween in place.
				float offset = index - newIndex;
				if (offset > 0)
				{
					startPosition = slotPositions[index - 1].localPosition;
				}
				offset *= 0.025f;
				cardSequence.Insert(Mathf.Abs(offset), deckCard.transform.DOLocalMove(startPosition, 0.2f).From());
			}
		}

		private void OnClickItem(int index)
		{
			if (index < cardsInDeck.Count)
			{
				CardInfoWindow.Show(cardsInDeck[index]);
			}
		}

		/// <summary>
		/// Replaces the deck slot with a large card copy that rises above it; the slot card is
		/// faded out until the copy comes back.
		/// </summary>
		private void OnSelectItem(int index)
		{
			selectedIndex = index;
			if (index < 0 || index >= cardsInDeck.Count)
			{
				return;
			}
			selectedCardVisuals = visualsManager.Reference.GetCardVisuals(cardsInDeck[index], CardVisuals.Size.Big);
			selectedCardVisuals.ShowAt(deckCards[index].transform);
			selectedCardVisuals.AnimateTo(0.4f, dragSelector.SelectedPopupAnchor, Vector3.up * 650, Vector3.one * 1.4f);
			deckCards[index].Fade(0.1f, 0);
		}

		private void OnDeselectItem(int index)
		{
			if (index < 0 || index >= cardsInDeck.Count)
			{
				return;
			}
			ResetSelectedCardToSlot(index);
		}

		private void ResetSelectedCardToSlot(int index)
		{
			selectedCardVisuals.AnimateTo(0.3f, deckCards[index].transform, null, new Vector3(0.18f, 0.5f, 1), true, CardVisuals.Size.None, 0f, Ease.OutQuad);
			CardVisuals copyCardVisuals = selectedCardVisuals;
			// A captured copy is released, so a later selection that replaces selectedCardVisuals
			// within the 0.3 s does not lose its own visuals.
			Routine.WaitForSeconds(0.3f, () => { visualsManager.Reference.ReleaseCardVisuals(copyCardVisuals); });
			deckCards[index].Fade(0.03f, 1, 0.1f);
		}

		/// <summary>
		/// The large copy becomes the drag object, and the index is kept so the next Display closes
		/// the gap.
		/// </summary>
		private void OnItemPicked(PointerEventData eventData, int index)
		{
			if (index < 0 || index >= cardsInDeck.Count)
			{
				return;
			}
			eventData.pointerDrag = selectedCardVisuals.gameObject;
			deckEditWindow.Pointer.StartDrag(selectedCardVisuals, eventData);
			removedIndex = index;
		}

		/// <summary>
		/// Undoes a pick: the copy flies back to the slot of the last selection and is released.
		/// The slot card drops back in, and the pending removal animation is cleared.
		/// </summary>
		public void ReturnDraggedCard()
		{
			DeckCardVisualizer visual = deckCards[selectedIndex];
			selectedCardVisuals.AnimateTo(0.4f, visual.transform, null, new Vector3(0.18f, 0.5f, 1), true, CardVisuals.Size.None, 0f, Ease.OutExpo);
			CardVisuals copyCardVisuals = selectedCardVisuals;
			Routine.WaitForSeconds(0.3f, () => { visualsManager.Reference.ReleaseCardVisuals(copyCardVisuals); });
			visual.SetAlpha(0);
			visual.Fade(0.3f, 1, 0.1f);
			visual.transform.DOLocalMove(visual.transform.localPosition + Vector3.up * 300, 0.6f).From().SetEase(Ease.InOutBack);
			removedIndex = -1;
		}

		/// <summary>
		/// Returns the first slot whose card has the given id, or null if none matches.
		/// </summary>
		public DeckCardVisualizer GetDeckCardVisualizer(string cardId)
		{
			for (int i = 0; i < deckCards.Count; i++)
			{
				if (deckCards[i].Item.CardId == cardId)
				{
					return deckCards[i];
				}
			}

			return null;
		}

		public void Cleanup()
		{
			layoutGroup.Clear();
		}
	}
}
