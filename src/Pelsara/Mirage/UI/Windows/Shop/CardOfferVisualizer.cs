/*
 * Shows one card for sale in the shop and handles buying it and opening its details. OnDisplay
 * borrows small card visuals from VisualsManager, attaches them under cardAnchor, subscribes to
 * their pointer events and updates the fusion outline. OnReset reverses those steps and returns
 * the visuals. A buy press checks the offer's resource balance and shows one of two popups. One
 * reports the shortfall and links to the matching currency page. The other confirms the price and
 * starts the purchase. Clicking the card opens CardInfoWindow, even for cards not yet owned.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Pelsara.Mirage.Graphics;

namespace Pelsara.Mirage.UI.Windows.Shop
{
    public class CardOfferVisualizer : DataVisualizer<CardOffer>, IPointerClickHandler
    {
        private ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();
        private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();
        private ServiceReference<ICardCollectionManager> collection = new ServiceReference<ICardCollectionManager>();
        private ServiceReference<ICardConfigManager> cardConfigManager = new ServiceReference<ICardConfigManager>();
        private ServiceReference<IResourceService> resourceService = new ServiceReference<IResourceService>();

        [SerializeField] private BuyButtonSubPrefab button;
        [SerializeField] private Transform cardAnchor;
        [SerializeField] private GameObject newIndicator;
        [SerializeField] private Color enoughCopiesColor;

        private CardVisuals cardVisuals;

        private void Awake()
        {
            // Registered in Awake so the listener is attached once per component, not on each
            // OnDisplay.
            button.Instance.Button.onClick.AddListener(OnBuyClicked);
        }

        private void OnBuyClicked()
        {
            Debug.Log("TRY to BUY: " + Item.Title);

            if (!CanAfford())
            {
                string message = localization.Reference.GetString("shop_insufficient");
                string buttonMesage = localization.Reference.GetString("shop_goto_page");
                // The resource name is looked up under the key "resource-" plus Item.Resource and
                // lower-cased, so it can sit inside a sentence.
                string resourceType = localization.Reference.GetString("resource-" + Item.Resource).ToLower();
                
                message = string.Format(message, resourceType);
                buttonMesage = string.Format(buttonMesage, resourceType);
                
                InfoPopupWindow.ShowButtonOrClose("Message",
                    message,
                    new ButtonData(buttonMesage, null,
                    () =>
                    {
                        // Only "soft" and "hard" have their own shop categories. Any other
                        // resource opens the shop window with its default page.
                        if (Item.Resource == "soft")
                        {
                            ShopWindow.Show(ShopCategory.SoftCurrency);
                        }
                        else if (Item.Resource == "hard")
                        {
                            ShopWindow.Show(ShopCategory.HardCurrency);
                        }
                        else
                        {
                            windowService.Reference.Open(WindowID.ShopWindow);
                        }
                    }));
            }
            else
            {
                string message = localization.Reference.GetString("shop_confirmquestion");
                string resourceType = localization.Reference.GetString("resource-" + Item.Resource).ToLower();
                // The confirmation text takes the resource name as {0} and the cost as {1}.
                message = string.Format(message, resourceType, Item.Cost);

                InfoPopupWindow.ShowConfirmOrCancel("Message", message, () =>
                {
                    // The purchase starts only after the player confirms. StatusWindow is given
                    // the returned promise to follow its outcome.
                    var promise = Item.Purchase();
                    StatusWindow.Show(promise);
                },
                    () => { });
            }
        }

        protected override void OnDisplay()
        {
            button.Instance.SetProduct(Item);

            var visualsManager = ServiceLocator.Instance.GetService<VisualsManager>();
            // The visuals are pooled by VisualsManager, so they must go back through
            // ReleaseCardVisuals in OnReset.
            cardVisuals = visualsManager.GetCardVisuals(cardConfigManager.Reference.GetCardTemplate(Item.ProductId), CardVisuals.Size.Small);
            // Passing false to SetParent keeps the local values, and the scale is then reset to
            // one so the anchor sets the size.
            cardVisuals.transform.SetParent(cardAnchor, false);
            cardVisuals.transform.localScale = Vector3.one;

            cardVisuals.OnBeginDragEvent += OnBeginCardDrag;
            cardVisuals.OnDragEvent += OnCardDrag;
            cardVisuals.OnEndDragEvent += OnEndCardDrag;
            // Clicks on the card visuals go to the same handler as clicks on this component.
            cardVisuals.OnPointerClickEvent += OnPointerClick;

            UpdateFusionGUI();
        }

        /// <summary>
        /// Sets up the new-card marker and the card's outline from collection progress and the
        /// wildcard balance.
        /// </summary>
        void UpdateFusionGUI() {
            var collectionCard = collection.Reference.GetCard(Item.ProductId);
            // A card missing from the collection counts as new.
            newIndicator.SetActive(collectionCard == null);

            // Cards not owned, and cards at level 5, get no outline at all.
            if (collectionCard == null || collectionCard.Level == 5) {
                cardVisuals.Outline.EnableOutline(false);
                return;
            }

            int wildcards = resourceService.Reference.GetAmount<Resources.WildCard>();
            int fusion = GeneralConfig.GetFuseRatio(collectionCard.Rarity);
            // Wildcards needed is the missing experience times the rarity's fuse ratio, with zero
            // as the floor. For example, target 10, current 7 and ratio 2 give 6, so the outline
            // shows once the player has 6 or more wildcards.
            int wildcardCount = Mathf.Max(0, collectionCard.TargetExperience - collectionCard.CurrentExperience) * fusion;

            cardVisuals.Outline.ResetColor();
            cardVisuals.Outline.EnableOutline(wildcardCount <= wildcards);

            // When experience already meets the target, the count above is 0. In that case the
            // outline uses enoughCopiesColor in place of the reset color.
            if (collectionCard.TargetExperience - collectionCard.CurrentExperience <= 0) {
                cardVisuals.Outline.SetColor(enoughCopiesColor);
            }
        }


        /// <summary>
        /// Unsubscribes exactly the four handlers added in OnDisplay before the visuals return to
        /// the pool. It relies on OnDisplay having set cardVisuals.
        /// </summary>
        protected override void OnReset()
        {
            cardVisuals.OnBeginDragEvent -= OnBeginCardDrag;
            cardVisuals.OnDragEvent -= OnCardDrag;
            cardVisuals.OnEndDragEvent -= OnEndCardDrag;
            cardVisuals.OnPointerClickEvent -= OnPointerClick;

            var visualsManager = ServiceLocator.Instance.GetService<VisualsManager>();
            visualsManager.ReleaseCardVisuals(cardVisuals);
            cardVisuals = null;
        }

        bool CanAfford() {
            // The balance is read by the offer's resource name, so a balance exactly equal to the
            // cost counts as affordable.
            return resourceService.Reference.GetAmount(Item.Resource) >= Item.Cost;
        }

        public void OnPointerClick(CardVisuals visuals, PointerEventData eventData) {
            OnPointerClick(eventData);
        }

        public void OnPointerClick(PointerEventData eventData) {
            var card = collection.Reference.GetCard(Item.ProductId);
            if(card == null) {
                // A card not in the collection is shown through a temporary CollectionCard built
                // from its template with the argument 1. It is not added to the collection.
                card = new CollectionCard(cardConfigManager.Reference.GetCardTemplate(Item.ProductId), 1);
            }
            
            CardInfoWindow.Show(card);
        }

        private void OnCardDrag(CardVisuals visuals, PointerEventData data) { }
        private void OnBeginCardDrag(CardVisuals visuals, PointerEventData data) { }
        private void OnEndCardDrag(CardVisuals visuals, PointerEventData data) { }

        public void OnDrag(PointerEventData eventData)
        {
            
        }
    }
}
