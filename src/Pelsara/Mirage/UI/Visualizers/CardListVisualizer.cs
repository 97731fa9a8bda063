/*
 * Summarises a list of card rewards. OnDisplay counts the cards per rarity, writes one localized
 * line per rarity into rewardText, and instantiates the single-card prefab configured for the
 * highest rarity found. OnReset destroys whatever was placed under visualsParent.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Rewards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Visualizers
{
    /// <summary>
    /// Inspector entry pairing a rarity with its prefabs; CardListVisualizer reads only
    /// singlePrefab.
    /// </summary>
    [System.Serializable]
    public class VisualsPerRarity {
        public Rarity rarity;
        public GameObject singlePrefab;
        public GameObject multiPrefab;
    }

    public class CardListVisualizer : DataVisualizer<List<CardReward>> {

        private ServiceReference<ICardConfigManager> cardService = new ServiceReference<ICardConfigManager> ();
        private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService> ();

        [SerializeField]
        private VisualsPerRarity[] visualsPerRarity;

        [SerializeField]
        private TextMeshProUGUI rewardText;

        [SerializeField]
        private Transform visualsParent;

        /// <summary>
        /// Localization key of a format string whose {0} receives the card count and {1} the
        /// localized rarity name.
        /// </summary>
        [SerializeField]
        private string rarityTemplateKey = "rarities-format";

        protected override void OnDisplay() {
            gameObject.SetActive(true);

            var rarityCounter = new Dictionary<Rarity, int>();
            // Starts at Common, so an empty list leaves the text empty and still shows the Common
            // prefab if one is configured.
            Rarity highestRarity = Rarity.Common;
            int totalCount = 0;

            rewardText.text = string.Empty;

            for (int i = 0; i < Item.Count; i++) {
                CardReward reward = Item[i];
                CardTemplate template = cardService.Reference.GetCardTemplate(reward.TemplateId);

                if (!rarityCounter.ContainsKey(template.Rarity)) {
                    rarityCounter.Add(template.Rarity, 0);
                }

                rarityCounter[template.Rarity] += 1;
                totalCount += 1;

                // Relies on the enum's numeric order to rank rarities.
                if (template.Rarity > highestRarity) {
                    highestRarity = template.Rarity;
                }
            }

            foreach (var counters in rarityCounter) {
                // Adds a newline only between lines, never before the first.
                if (!string.IsNullOrEmpty(rewardText.text)) {
                    rewardText.text += "\n";
                }

                // The rarity key is the lowercased enum name, so a value named Rare reads
                // "rarity-rare".
                string rarityText = localization.Reference.GetString("rarity-" + counters.Key.ToString().ToLower());
                string rarityTemplate = localization.Reference.GetString(rarityTemplateKey);
                rewardText.text += string.Format(rarityTemplate, counters.Value, rarityText);
            }

            for (int i = 0; i < visualsPerRarity.Length; i++) {
                // The first matching entry wins; with none, no prefab is shown.
                if (visualsPerRarity[i].rarity == highestRarity) {
                    var prefab = Instantiate(visualsPerRarity[i].singlePrefab);
                    prefab.transform.SetParent(visualsParent, false);
                    break;
                }
            }
        }

        protected override void OnReset()
        {
            // Removes the prefab that OnDisplay created, so repeated displays do not stack
            // visuals.
            for (int i = visualsParent.childCount - 1; i >= 0; i--) {
                Destroy(visualsParent.GetChild(i).gameObject);
            }
        }
    }
}
