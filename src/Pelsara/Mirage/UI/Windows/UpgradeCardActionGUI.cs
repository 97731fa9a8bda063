/*
 * Card-upgrade action of the card panel. It is offered while the card is in the collection and
 * below level 5. A click sets up the fuse animation, then either confirms at once when the cached
 * gold and wildcard costs are both zero, or shows a cost popup. Confirming checks affordability
 * again and sends a fuse request to the multiplayer service. It then plays the fuse animation and
 * tweens the experience and wildcard bars down to zero. When the animation ends, the action
 * completes with whether the server's card-fused callback arrived by then. UpdateDisplay redraws
 * the bars and pulses the highlight when the upgrade is affordable.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.UI.Widgets.Buttons;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
    public class UpgradeCardActionGUI : BaseCardActionGUI
    {
        private readonly ServiceReference<IWindowService> windowService;
        private readonly ServiceReference<MultiplayerService> multiplayerService;
        private readonly ServiceReference<ILocalizationService> localization;

        /// <summary>
        /// goldCost and wildcardCost are cached values rewritten by CanUpgrade and UpdateDisplay.
        /// The click handler reads whatever the last of these computed.
        /// </summary>
        private int goldCost;
        private int wildcardCost;
        private int wildcardDepleteAmount;
        private int cardDepleteAmount;
        private int currentExperience;

        protected override bool ShouldBeDisplayed
        {
            get
            {
                bool hasCard = collectionManager.Reference.Contains(card.CardTemplate.Id);
                return hasCard && card.Level < 5;
            }
        }

        protected override void OnClickOnActionButton()
        {
            cardFuseAnimatorController.Setup(card);
            if (goldCost == 0 && wildcardCost == 0)
            {
                OnConfirmCardUpgrade();
            }
            else
            {
                // The wildcard line appears only when wildcards are actually spent.
                string wcMessage = wildcardCost > 0 ? localization.Reference.GetString("cardinfo_wildcardmessage") : string.Empty;
                popupCardActionCostGUI.Show(localization.Reference.GetString("cardinfo_upgradetitle"),
                                            wcMessage,
                                            localization.Reference.GetString("cardinfo_upgrade"),
                                            OnConfirmCardUpgrade,
                                            OnCancelCardUpgrade,
                                            true,
                                            goldCost,
                                            wildcardCost);
            }
        }

        private void OnCancelCardUpgrade()
        {
            cardFuseAnimatorController.Restart();
        }

        private void OnConfirmCardUpgrade()
        {
            int costDiff;
            // costDiff receives the shortfall of whichever resource is lacking.
            if (!CanUpgrade(out costDiff))
            {
                int ratio = GeneralConfig.GetFuseRatio(card.Rarity);
                // Cost is the missing experience times the rarity's fuse ratio: target 50, current
                // 30 and ratio 2 give 40. Experience at or above the target gives 0.
                wildcardCost = Mathf.Max(0, card.TargetExperience - card.CurrentExperience) * ratio;
                // Lacking wildcards leads to the packs shop. Otherwise gold is the shortage and
                // leads to the soft-currency shop.
                if (wildcardsCount < wildcardCost)
                {
                    ButtonData buttonData = new ButtonData("cardinfo_goshop", () => { ShopWindow.Show(IAP.ShopCategory.Packs); });
                    InfoPopupWindow.ShowButtonOrClose("Message", localization.Reference.GetString("cardinfo_morecopies"), buttonData);
                }
                else
                {
                    string moreCurrenciesNeeded = localization.Reference.GetString("cardinfo_moreresources");
                    string resourcePoints = localization.Reference.GetString("resource-soft");
                    moreCurrenciesNeeded = moreCurrenciesNeeded + "\n" + localization.Reference.GetString("cardinfo_shopmessage");
                    // {0} receives the resource name in lower case and {1} the shortfall.
                    moreCurrenciesNeeded = string.Format(moreCurrenciesNeeded, resourcePoints.ToLower(), costDiff);

                    ButtonData buttonData = new ButtonData("cardinfo_goshop", () => { ShopWindow.Show(IAP.ShopCategory.SoftCurrency); });
                    InfoPopupWindow.ShowButtonOrClose("Message", moreCurrenciesNeeded, buttonData);
                }
                // Resets the animation that was set up on click, because no fuse happens.
                cardFuseAnimatorController.Restart();

                return;
            }

            StartAction();
            bool wasSuccessfull = false;

            // Declared first so the lambda can refer to itself when it removes itself.
            Action cardFusedCallback = null;
            cardFusedCallback = () =>
            {
                multiplayerService.Reference.GetListener<CardFusedListener>().RemoveCallback(cardFusedCallback);
                // The result counts as a success only if this arrives before the animation's
                // completion reads the flag.
                wasSuccessfull = true;
            };
            multiplayerService.Reference.GetListener<CardFusedListener>().AddCallback(cardFusedCallback);
            multiplayerService.Reference.SendFuseCard(card.CardTemplate.Id);

            // Stays off until the animation finishes, which blocks a second fuse request in the
            // meantime.
            actionButton.interactable = false;

            actionButtonCanvasGroup.DOFade(0, 0.5f);

            cardFuseAnimatorController.PlayFuseAnimation(OnCardReadyToBeReplaced, () =>
            {
                CompleteAction(wasSuccessfull);
                actionButton.interactable = true;
            });

            // Integer tweens take the current experience and the wildcard cost to 0 over one
            // second, redrawing the bars on each update.
            cardDepleteAmount = card.CurrentExperience;
            wildcardDepleteAmount = wildcardCost;
            DOTween.To(() => cardDepleteAmount, x => cardDepleteAmount = x, 0, 1.0f).OnUpdate(OnDepleteUpdate);
            DOTween.To(() => wildcardDepleteAmount, x => wildcardDepleteAmount = x, 0, 1.0f).OnUpdate(OnWildCardDepleteUpdate);
        }

        private void OnWildCardDepleteUpdate()
        {
            // The fill is the remaining share of the cost, with a cost of 0 treated as 1. A cost
            // of 40 with 20 left gives half the bar width.
            wildcardBarFill.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fuseBarWidth * Mathf.Min(wildcardDepleteAmount / Mathf.Max(wildcardCost, 1f), 1f));
        }

        private void OnDepleteUpdate()
        {
            // Clamping keeps the shown experience from going below 0.
            fuseBarText.text = string.Format("{0}/{1}", Mathf.Clamp(cardDepleteAmount, 0, int.MaxValue), card.TargetExperience);
            fuseBarFill.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fuseBarWidth * Mathf.Min((float)cardDepleteAmount / (float)card.TargetExperience, 1f));
        }

        private void OnCardReadyToBeReplaced()
        {
            // Pages are zero-based, so level 3 maps to page 2.
            panel.GoToPage(card.Level - 1, false);
        }

        protected override void UpdateDisplay()
        {
            base.UpdateDisplay();

            currentExperience = card.CurrentExperience;
            int ratio = GeneralConfig.GetFuseRatio(card.Rarity);
            wildcardCost = Mathf.Max(0, card.TargetExperience - card.CurrentExperience) * ratio;

            fuseBarText.text = string.Format("{0}/{1}", currentExperience, card.TargetExperience);
            fuseBarFill.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fuseBarWidth * Mathf.Min(card.ExperienceProgress, 1f));
            // The bar is the share of needed wildcards that is owned, capped at full: 30 owned of
            // 40 needed gives 0.75 of the width.
            wildcardBarFill.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fuseBarWidth * Mathf.Min(wildcardsCount / Mathf.Max((float)wildcardCost, 1f), 1f));

            // The highlight is updated after two frames, using a fresh affordability check.
            Routine.WaitForNumberOfFrames(2, () => highlightSubPrefab.Instance.TogglePulse(CanUpgrade()));
        }

        /// <summary>
        /// Apart from returning the result, this also refreshes the cached wildcard and gold costs.
        /// </summary>
        private bool CanUpgrade()
        {
            var goldAmount = resourceService.Reference.GetAmount<Gold>();

            int ratio = GeneralConfig.GetFuseRatio(card.Rarity);
            wildcardCost = Mathf.Max(0, card.TargetExperience - card.CurrentExperience) * ratio;
            goldCost = GeneralConfig.GetLevelupCost(card.Rarity, card.Level);
            return wildcardsCount >= wildcardCost && goldAmount >= goldCost;
        }

        private bool CanUpgrade(out int costDiff)
        {
            costDiff = 0;
            var goldAmount = resourceService.Reference.GetAmount<Gold>();

            int ratio = GeneralConfig.GetFuseRatio(card.Rarity);
            wildcardCost = Mathf.Max(0, card.TargetExperience - card.CurrentExperience) * ratio;
            goldCost = GeneralConfig.GetLevelupCost(card.Rarity, card.Level);
            // Wildcards are checked first. With 5 wildcards and 100 gold both missing, costDiff is
            // 5.
            if (wildcardsCount < wildcardCost)
            {
                costDiff = wildcardCost - wildcardsCount;
            }
            else if (goldAmount < goldCost)
            {
                costDiff = goldCost - goldAmount;
            }

            return wildcardsCount >= wildcardCost && goldAmount >= goldCost;
        }
    }
}
