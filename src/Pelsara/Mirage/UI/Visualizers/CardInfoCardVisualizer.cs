/*
 * Shows a card at the big info size and marks it available only when the player's collection holds
 * the card at the displayed level or higher. The card graphics come from the instance held by a
 * sub-prefab.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;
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
    public class CardInfoCardVisualizer : AnimatedCollectionCardVisualizer {

        protected ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();
        private ServiceReference<ICardConfigManager> configManager = new ServiceReference<ICardConfigManager>();
        private ServiceReference<ICardCollectionManager> collectionManager = new ServiceReference<ICardCollectionManager>();
        protected ServiceReference<IResourceService> resourceService = new ServiceReference<IResourceService>();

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
        /// Builds the card visuals held by the sub-prefab so later display calls can size and shade
        /// them.
        /// </summary>
        protected override void OnCreate()
        {
            cardVisuals.Create();
        }

        protected override void OnDisplay()
        {
            base.OnDisplay();

            cardVisuals.SetGraphicsSize(CardVisuals.Size.Big);
            UpdateCurrentStatus();
        }

        private void UpdateCurrentStatus()
        {
            bool contains = collectionManager.Reference.Contains(Item.Id);
            // Compares against the owned level: showing level 3 while the collection holds level 2
            // gives false and so the unavailable graphics, even though the card is owned.
            bool hasLevel = Item.Level <= collectionManager.Reference.GetLevel(Item.Id);

            cardVisuals.SetAvailableGraphics(contains && hasLevel);
        }
    }
}
