/*
 * Shows a collection card at small size and uses the outline to flag whether the card can be fused
 * up a level or crafted with wild card stones. OnCreate routes the card's pointer click to
 * OnCardClickedEvent, and initialize and reset switch interactivity on and off. OnDisplay reads
 * collection and resource state to pick position, scale, outline and available graphics.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class CollectionCardVisualizer : AnimatedCollectionCardVisualizer {

        protected ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();
        private ServiceReference<ICardConfigManager> configManager = new ServiceReference<ICardConfigManager>();
        private ServiceReference<ICardCollectionManager> collectionManager = new ServiceReference<ICardCollectionManager>();
        protected ServiceReference<IResourceService> resourceService = new ServiceReference<IResourceService>();

        [SerializeField]
        private Color upgradeGlow;

        [SerializeField]
        private Color fusionSoneGlow;

        [SerializeField]
        protected CardVisualsSubPrefab cardVisualsSubPrefab;

        protected CardVisuals cardVisuals
        {
            get
            {
                return cardVisualsSubPrefab.Instance;
            }
        }

        /// <summary>
        /// The click subscription is made at creation and is not removed in OnReset, so it lasts
        /// across reuse of the visualizer.
        /// </summary>
        protected override void OnCreate()
        {
            cardVisuals.OnPointerClickEvent += OnCardClick;
        }

        protected override void OnInitialize(CollectionCard collectionCard)
        {
            cardVisuals.SetInteractable(true);
        }

        protected void OnCardClick(CardVisuals visuals, PointerEventData pointerData)
        {
            if (OnCardClickedEvent != null) {
                OnCardClickedEvent(Item);
            }
        }

        protected override void OnReset()
        {
            cardVisuals.SetInteractable(false);
        }

        protected override void OnDisplay()
        {
            base.OnDisplay();

            cardVisuals.SetGraphicsSize(CardVisuals.Size.Small);
            UpdateCurrentStatus();
        }

        private void UpdateCurrentStatus()
        {
            bool contains = collectionManager.Reference.Contains(Item.CardTemplate.Id);

            bool needsStones = false;
            // Owned cards are tested for upgrade and unowned ones for crafting; both report
            // through needsStones, which chooses the outline color.
            bool fusible = contains ? IsUpgradable(out needsStones) : IsCraftable(out needsStones);

            // Unowned cards sit 50 units further along z and at 95% scale, setting them apart from
            // owned ones.
            cardVisuals.transform.localPosition = contains ? Vector3.zero : Vector3.forward * 50f;
            cardVisuals.transform.localScale = contains ? Vector3.one : (Vector3.one * 0.95f);

            cardVisuals.Outline.EnableOutline(fusible);
            cardVisuals.Outline.SetColor(needsStones ? fusionSoneGlow : upgradeGlow);

            cardVisuals.SetAvailableGraphics(contains);
        }

        private bool IsUpgradable(out bool needsStones)
        {
            needsStones = false;

            // Level 5 counts as the cap: no outline, and needsStones stays false.
            if(Item.Level == 5)
            {
                return false;
            }

            int stonesAmount = resourceService.Reference.GetAmount<WildCard>();

            float fuseRatio = GeneralConfig.GetFuseRatio(Item.Rarity);
            // The ratio is truncated before multiplying: target 10, current 6 and ratio 2.5 give 4
            // * 2 = 8 stones. Experience above the target clamps to 0.
            int missingAmount = Mathf.Max(0, Item.TargetExperience - Item.CurrentExperience) * (int)fuseRatio;

            needsStones = missingAmount != 0;

            // With nothing missing, the check passes for any non-negative stone count.
            return stonesAmount >= missingAmount;
        }

        private bool IsCraftable(out bool needsStones)
        {
            // Crafting always uses stones, so an affordable unowned card glows with
            // fusionSoneGlow.
            needsStones = true;

            int stoneAmount = resourceService.Reference.GetAmount<WildCard>();
            int unlockCost = GeneralConfig.GetUnlockCost(Item.Rarity);

            return stoneAmount >= unlockCost;
        }
    }
}
