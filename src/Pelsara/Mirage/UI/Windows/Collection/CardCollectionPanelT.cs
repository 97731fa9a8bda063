/*
 * Shows the card collection as pages of a fixed grid of pooled card visualizers, built once when
 * the window is initialized and reused for every page. Dropdown changes set the filters or the
 * sort order, then Display rebuilds the card list and the page index lists. It then runs a
 * coroutine that animates the old cards out and the new page in, while page swiping is turned off.
 * Page swipes come back through OnSelectedPageChanged and run the same animation. Subscribers get
 * a removed event for every visualizer before each refill and a created event for each visualizer
 * that gets a card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Gameplay;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Generic;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class CardCollectionPanel<T> : CardCollectionPanel, IOnWindowShow, IOnWindowInitialized
		where T : AnimatedCollectionCardVisualizer
	{
		/// <summary>
		/// Raised once for each visualizer that has just been given a card for the current page.
		/// </summary>
		public event Action<T> OnCardDisplayCreatedEvent;

		/// <summary>
		/// Raised for every pooled visualizer before a page is refilled, whether or not it was
		/// showing a card.
		/// </summary>
		public event Action<T> OnCardDisplayRemovedEvent;

		private ServiceReference<ICardCollectionManager> cardCollectionManager;

		private ServiceReference<ICardConfigManager> cardConfigManager;

		private ServiceReference<ILocalizationService> localization;

		private ServiceReference<IDeckManager> deckManager;

		private ServiceReference<GameDataService> gameData;

		private RectTransform rectTransform;

		[SerializeField]
		private PageSwipe pageSwipe;

		[SerializeField]
		private SwipeFeedback swipeFeedback;

		[SerializeField]
		private Transform cardsRoot;

		[SerializeField]
		private GameObject prefabObject;

		[SerializeField]
		private int maxCardsPerPage = 12;

		[SerializeField]
		private int numberOfRows = 4;

		[SerializeField]
		private int rowDistance = 200;

		[SerializeField]
		private int colomDistance = 200;

		/// <summary>
		/// Page count from the last PopulatePages call; at least 1, even for an empty collection.
		/// </summary>
		private int amountOfPages;

		protected Filter[] filters;

		/// <summary>
		/// Pool of maxCardsPerPage visualizers; slot i always shows entry i of the current page.
		/// </summary>
		private List<T> visualizers = new List<T>();

		/// <summary>
		/// Each inner list holds indices into collectionCards for one page; the lists are reused
		/// and trimmed rather than reallocated.
		/// </summary>
		private List<List<int>> pages = new List<List<int>>();

		private List<CollectionCard> collectionCards;

		[SerializeField]
		private DropdownSubprefab filterDropdown;

		[SerializeField]
		private DropdownSubprefab sortDropdown;

		[SerializeField]
		protected List<FilterOption> filterOptions;

		[SerializeField]
		protected List<SortingOption> sortingOptions;

		protected CardElement sortBy = CardElement.Cost;

		private List<string> excludeCardIds = new List<string>();

		private bool isDisplaying;

		private bool filtersApplied;

		protected virtual int StartPage
		{
			get
			{
				return 0;
			}
		}

		public bool IsDisplaying
		{
			get { return isDisplaying; }
		}

		/// <summary>
		/// Must run before any Display call, because it creates the visualizer pool that every page
		/// refill indexes into.
		/// </summary>
		public void OnWindowInitialized(Window window)
		{
			CreateVisualizerGrid();
			// Subscribed before the first call so the option texts follow later language changes
			// as well as the current one.
			localization.Reference.OnLanguageChangeEvent += LocalizeFilters;
			LocalizeFilters(localization.Reference);
			if (filterDropdown != null)
			{
				filterDropdown.Instance.onValueChanged.AddListener(FilterDropdownChanged);
			}
			if (sortDropdown != null)
			{
				sortDropdown.Instance.onValueChanged.AddListener(SortDropdownChanged);
			}
			pageSwipe.OnSelectedPageChanged += OnSelectedPageChanged;
			swipeFeedback.SetPageSwipe(pageSwipe);
		}

		/// <summary>
		/// Only sets the text of the option objects; dropdowns show the new text only after
		/// RefreshFilters re-adds the options.
		/// </summary>
		private void LocalizeFilters(ILocalizationService service)
		{
			for (int i = 0; i < sortingOptions.Count; i++)
			{
				sortingOptions[i].text = localization.Reference.GetString(sortingOptions[i].key);
			}
			for (int i = 0; i < filterOptions.Count; i++)
			{
				filterOptions[i].text = localization.Reference.GetString(filterOptions[i].key);
			}
		}

		public virtual void OnWindowShow()
		{	
			// Only the first show resets both dropdowns to option 0 and applies that filter; later
			// shows rebuild the option lists but keep the current selections.
			RefreshFilters(!filtersApplied);
			if (!filtersApplied)
			{
				filtersApplied = true;
			}
		}

		/// <summary>
		/// Options are cleared and re-added, so overrides of InitFilters or InitSorting can change
		/// the list between calls; with resetValue only the filter handler is called, and it
		/// redraws with the current sortBy.
		/// </summary>
		public void RefreshFilters(bool resetValue = false)
		{
			filterDropdown.Instance.ClearOptions();
			sortDropdown.Instance.ClearOptions();
			filterDropdown.Instance.AddOptions(InitFilters());
			sortDropdown.Instance.AddOptions(InitSorting());

			if (resetValue)
			{
				filterDropdown.Instance.value = 0;
				sortDropdown.Instance.value = 0;
				FilterDropdownChanged(0);
			}
		}

		protected virtual List<TMPro.TMP_Dropdown.OptionData> InitFilters()
		{
			var usedOptions = new List<TMPro.TMP_Dropdown.OptionData>();
			for (int i = 0; i < filterOptions.Count; i++)
			{
				usedOptions.Add(filterOptions[i]);
			}
			return usedOptions;
		}

		protected virtual List<TMPro.TMP_Dropdown.OptionData> InitSorting()
		{
			var usedOptions = new List<TMPro.TMP_Dropdown.OptionData>();
			for (int i = 0; i < sortingOptions.Count; i++)
			{
				usedOptions.Add(sortingOptions[i]);
			}
			return usedOptions;
		}

		private void CreateVisualizerGrid()
		{
			// Worked example with the defaults: 12 cards and 4 rows give 3 visual columns, so x =
			// i%4 runs 0..3 and y = i/4 runs 0..2. X positions are -300, -100, 100, 300 and Y
			// positions are 200, 0, -200, which keeps the grid centred on cardsRoot.
			int visualColomns = maxCardsPerPage/numberOfRows;
			for (int i = 0; i < maxCardsPerPage; i++)
			{
				GameObject cardDummyObject = (GameObject)Instantiate(prefabObject, cardsRoot);
				int x = i%numberOfRows;
				int y = i/numberOfRows;
				cardDummyObject.transform.localScale = Vector3.one;
				cardDummyObject.transform.localPosition = new Vector3(
					((numberOfRows - 1)*-rowDistance)/2 + x*rowDistance,
					((visualColomns - 1)*colomDistance)/2 - y*colomDistance);
				// Pooled visualizers start hidden; page refills turn on only the slots that have a
				// card.
				cardDummyObject.SetActive(false);
				T visualizer = cardDummyObject.GetComponent<T>();
				visualizer.Create();
				visualizers.Add(visualizer);
				visualizer.OnCardClickedEvent += OnCardClicked;
			}
		}

		protected virtual void OnCardClicked(CollectionCard card)
		{
			CardInfoWindow.Show(card);
		}

		private void SortDropdownChanged(int arg0)
		{
			sortBy = sortingOptions[arg0].sortBy;
			Display();
		}

		/// <summary>
		/// The selected index maps straight into filterOptions, so the dropdown must list the
		/// options in that order; this replaces any filters set through ApplyFilter.
		/// </summary>
		protected virtual void FilterDropdownChanged(int arg0)
		{
			filters = new Filter[1];
			filters[0] = new OnlyShowKingdomFilter(filterOptions[arg0].filter);
			Display();
		}

		/// <summary>
		/// Refreshes card data in place without re-paging: each visible visualizer is
		/// re-initialized when the manager now returns a different CollectionCard object for its
		/// card id. If nothing is displayed yet, it does a full Display instead.
		/// </summary>
		public override void SoftDisplay()
		{
			if (!isDisplaying)
			{
				Display();
				return;
			}

			// Called for its side effect of replacing the collectionCards field; the page index
			// lists are left unchanged.
			GetCollection();
			for (int i = 0; i < visualizers.Count; i++)
			{
				T visualizer = visualizers[i];
				if (visualizer.Item == null)
				{
					continue;
				}

				CollectionCard newCard = cardCollectionManager.Reference.GetCard(visualizer.Item.CardId);
				if (newCard != null && newCard != visualizer.Item)
				{
					visualizer.Initialize(newCard);
				}

				visualizer.Display();
				visualizer.Show();
			}
		}

		/// <summary>
		/// Passes -1 as the previous page, so leftOut is true for any start page of 0 or more and
		/// new cards animate in from that side.
		/// </summary>
		public void Display()
		{
			isDisplaying = true;
			collectionCards = GetCollection();
			PopulatePages(collectionCards);

			AnimatePageIn(-1, StartPage);
			pageSwipe.SetAmountOfPages(pages.Count);
			pageSwipe.SetPage(StartPage, true);

			// Each page reports how many rows it fills, for example 5 cards with numberOfRows 4
			// give ceil(1.25) = 2.
			List<SwipeFeedback.PageInfo> pages1 = pages.Select(list => new SwipeFeedback.PageInfo(Mathf.CeilToInt(list.Count / (float)numberOfRows))).ToList();
			swipeFeedback.SetPages(pages1, StartPage);
		}

		/// <summary>
		/// Builds the list from all card templates rather than only owned cards: templates are
		/// filtered first, and any card the manager does not return is replaced by a card built
		/// from its template. Excluded ids are then skipped, and the result is sorted by sortBy and
		/// stored in the field as well as returned.
		/// </summary>
		protected virtual List<CollectionCard> GetCollection()
		{
			List<CardTemplate> includedCards = cardConfigManager.Reference.GetAllCardTemplates();
			includedCards.Filter(filters);
			collectionCards = new List<CollectionCard>();
			for (int i = 0; i < includedCards.Count; i++)
			{
				CollectionCard card = cardCollectionManager.Reference.GetCard(includedCards[i].Id);
				if (card == null)
				{
					card = includedCards[i].GetCollectionCard(1);
				}
				if (excludeCardIds.Contains(card.CardTemplate.Id))
				{
					continue;
				}
				collectionCards.Add(card);
			}
			collectionCards.Sort(sortBy);
			return collectionCards;
		}

		private void PopulatePages(List<CollectionCard> collectionCards)
		{
			// Integer division rounds up the page count: 25 cards at 12 per page give 24/12 + 1 =
			// 3 pages of 12, 12 and 1. 0 cards give -1/12 + 1 = 1 empty page, so pages[StartPage]
			// exists for a start page of 0.
			amountOfPages = (collectionCards.Count - 1)/maxCardsPerPage + 1;
			while (pages.Count > amountOfPages)
			{
				pages.RemoveAt(pages.Count - 1);
			}
			for (int i = 0; i < amountOfPages; i++)
			{
				int startIndex = i*maxCardsPerPage;
				int amount;
				if (collectionCards.Count - startIndex < maxCardsPerPage)
				{
					amount = collectionCards.Count - startIndex;
				}
				else
				{
					amount = maxCardsPerPage;
				}
				if (i >= pages.Count)
				{
					pages.Add(new List<int>(amount));
				}
				// Existing page lists are trimmed to the new size and then overwritten in place,
				// so page i holds startIndex..startIndex+amount-1.
				List<int> page = pages[i];
				while (page.Count > amount)
				{
					page.RemoveAt(page.Count - 1);
				}
				for (int j = 0; j < amount; j++)
				{
					if (j < page.Count)
					{
						page[j] = startIndex + j;
					}
					else
					{
						page.Add(startIndex + j);
					}
				}
			}
		}

		/// <summary>
		/// When not animated, the visualizers are filled at once through SetPage instead of waiting
		/// for the swipe's page-change callback.
		/// </summary>
		public void GoToPage(int pageNumber, bool animated = true)
		{
			pageSwipe.SetPage(pageNumber, animated);
			if (!animated)
			{
				SetPage(pageNumber);
				pageSwipe.SetPage(pageNumber, true);
			}
		}

		/// <summary>
		/// The same fill as the coroutine, without the out and in animations or the swipe lock.
		/// </summary>
		private void SetPage(int pageNumber)
		{
			List<int> page = pages[pageNumber];
			for (int i = 0; i < visualizers.Count; i++)
			{
				OnCardDisplayRemoved(visualizers[i]);
			}
			for (int i = visualizers.Count - 1; i >= 0; i--)
			{
				T cardVisualizer = visualizers[i];
				if (i < page.Count)
				{
					CollectionCard card = collectionCards[page[i]];
					cardVisualizer.gameObject.SetActive(true);
					cardVisualizer.Reset();
					cardVisualizer.Initialize(card);
					cardVisualizer.Display();
					OnCardDisplayCreated(cardVisualizer);
				}
				else
				{
					cardVisualizer.gameObject.SetActive(false);
				}
			}
		}

		private void OnSelectedPageChanged(int previousPageNumber, int pageNumber)
		{
			// Stops a repeated selection of the same page from replaying the animation.
			if (previousPageNumber != pageNumber)
			{
				AnimatePageIn(previousPageNumber, pageNumber);
			}
		}

		private void AnimatePageIn(int previousPageNumber, int pageNumber)
		{
			Routine.Start(AnimatePageInEnumerator(previousPageNumber, pageNumber));
		}

		/// <summary>
		/// Dragging stays off for the whole run, so a swipe cannot start a second fill while this
		/// one is yielding. Active cards animate out one after another, last slot first, 0.01 s
		/// apart. The second loop then waits for each slot's out-animation before refilling that
		/// slot, and entries for slots that were inactive are null.
		/// </summary>
		private IEnumerator AnimatePageInEnumerator(int previousPageNumber, int pageNumber)
		{
			DisableDrag();
			List<int> page = pages[pageNumber];
			Routine[] waitRoutines = new Routine[visualizers.Count];
			// The direction comes from comparing page numbers: moving forward sends old cards out
			// to the left and brings new ones in from the other side.
			bool leftOut = previousPageNumber < pageNumber;
			for (int i = 0; i < visualizers.Count; i++)
			{
				OnCardDisplayRemoved(visualizers[i]);
			}
			for (int i = visualizers.Count - 1; i >= 0; i--)
			{
				T visualizer = visualizers[i];
				if (visualizer.gameObject.activeSelf)
				{
					waitRoutines[i] = visualizer.AnimateOut(leftOut);
					yield return new WaitForSeconds(0.01f);
				}
			}
			for (int i = visualizers.Count - 1; i >= 0; i--)
			{
				yield return waitRoutines[i];
				T visualizer = visualizers[i];
				if (i < page.Count)
				{
					CollectionCard card = collectionCards[page[i]];
					visualizer.gameObject.SetActive(true);
					visualizer.Reset();
					visualizer.Initialize(card);
					visualizer.Display();
					visualizer.AnimateIn(!leftOut);
					OnCardDisplayCreated(visualizer);
				}
				else
				{
					visualizer.gameObject.SetActive(false);
				}
			}
			EnableDrag();
			DispatchOnPageChanged();
		}

		private void EnableDrag()
		{
			pageSwipe.Activate();
		}

		private void DisableDrag()
		{
			pageSwipe.Deactivate();
		}

		/// <summary>
		/// Has no effect unless a Display has run since the last Reset; it clears and hides the
		/// whole pool.
		/// </summary>
		public override void Reset()
		{
			if (!isDisplaying)
			{
				return;
			}
			isDisplaying = false;
			for (int i = 0; i < visualizers.Count; i++)
			{
				T cardVisualizer = visualizers[i];
				cardVisualizer.Reset();
				cardVisualizer.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Replaces the current filters entirely and redraws at once; passing no filters gives an
		/// empty array.
		/// </summary>
		public void ApplyFilter(params Filter[] filters)
		{
			this.filters = filters;
			Display();
		}

		private void OnCardDisplayCreated(T collectionVisualizer)
		{
			DispatchOnCardDisplayCreatedEvent(collectionVisualizer);
		}

		private void DispatchOnCardDisplayCreatedEvent(T collectionVisualizer)
		{
			if (OnCardDisplayCreatedEvent != null)
			{
				OnCardDisplayCreatedEvent(collectionVisualizer);
			}
		}

		private void OnCardDisplayRemoved(T collectionVisualizer)
		{
			DispatchOnCardDisplayRemovedEvent(collectionVisualizer);
		}

		private void DispatchOnCardDisplayRemovedEvent(T collectionVisualizer)
		{
			if (OnCardDisplayRemovedEvent != null)
			{
				OnCardDisplayRemovedEvent(collectionVisualizer);
			}
		}

		/// <summary>
		/// Matches by reference against the cards on the current page only; returns null when the
		/// card is not shown.
		/// </summary>
		public T GetVisualizer(CollectionCard collectionCard)
		{
			for (int i = 0; i < visualizers.Count; i++)
			{
				if (visualizers[i].Item == collectionCard)
				{
					return visualizers[i];
				}
			}
			return null;
		}
	}
}
