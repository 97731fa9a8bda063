/*
 * Builds a reward list from a RewardCollection by cloning template objects: one RewardVisualizer
 * per resource reward, one CardListVisualizer for all card rewards, and one RewardVisualizer per
 * pack reward, each placed beside the template. It also builds a localized summary string with one
 * line per resource or pack. Initialize only appends, so Reset, which destroys every clone and
 * clears the summary, must run before initializing again. Display hides the template and displays
 * the clones.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.Rewards;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class RewardCollectionVisualizer : MonoBehaviour, IDataVisualizer<RewardCollection>, IDataVisualizer<QuestData>
    {
        [SerializeField]
        RewardVisualizer rewardVisualizer;
        [SerializeField]
        CardListVisualizer cardListVisualizer;
        [SerializeField]
        TextMeshProUGUI rewardTextField;
        [SerializeField]
        string rewardTemplateKey = "resource-format";

        /// <summary>
        /// The setter mirrors the value into the optional text field, so each += below also updates
        /// the shown text.
        /// </summary>
        string RewardText
        {
            get { return rewardText; }
            set 
            { 
                rewardText = value; 

                if(rewardTextField != null)
                    rewardTextField.text = rewardText; 
            }
        }

        private RewardCollection rewards;
        private string rewardText;

        private ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();
        private List<IDataVisualizer> visualizers = new List<IDataVisualizer>();

        public void Display ()
        {
            rewardVisualizer.gameObject.SetActive(false);

            for (int i = 0; i < visualizers.Count; i++)
            {
                visualizers[i].Display();
            }
        }

        public void Reset ()
        {
            if(visualizers.Count == 0)
                return;

            // Walks backward so RemoveAt never shifts an index that has not been visited yet.
            for (int i = visualizers.Count - 1; i >= 0; i--)
            {
                MonoBehaviour monoBehaviour = (MonoBehaviour) visualizers[i];
                Destroy(monoBehaviour.gameObject);
                visualizers.RemoveAt(i);
            }

            RewardText = string.Empty;
        }

        public void Release ()
        {
        }

        public void Create ()
        {
        }

        public void Initialize (RewardCollection reward)
        {
            rewards = reward;

            // A null collection is stored and the method returns, leaving existing clones and text
            // as they were.
            if(rewards == null)
                return;

            RewardText = string.Empty;
            // The template receives the amount as {0} and the localized name as {1}; with a
            // template of "{0} {1}", 50 of a resource named Gold yields "50 Gold".
            string template = localizationService.Reference.GetString(rewardTemplateKey);

            for (int i = 0; i < rewards.ResourceRewards.Count; i++)
            {
                RewardVisualizer visualizer = Instantiate(rewardVisualizer) as RewardVisualizer;
                visualizer.transform.SetParent(rewardVisualizer.transform.parent, false);
                // Each clone becomes the first sibling, so later clones sit before earlier ones:
                // resources A and B followed by pack P end up ordered P, B, A.
                visualizer.transform.SetAsFirstSibling();

                visualizer.Initialize(rewards.ResourceRewards[i]);
                visualizers.Add(visualizer);

                // Resource names are looked up under "resource-" plus the lower-cased resource id.
                string resourceLocalized = localizationService.Reference.GetString(string.Concat("resource-", rewards.ResourceRewards[i].Resource.Id.ToLower()));

                // Adds a newline only between entries, never before the first.
                if(!string.IsNullOrEmpty(RewardText))
                    RewardText += "\n";

                RewardText += string.Format(template, rewards.ResourceRewards[i].Amount, resourceLocalized);
            }

            // All card rewards share a single card list clone, which adds no summary line.
            if(rewards.CardRewards.Count > 0)
            {
                CardListVisualizer cardListVisualizer = Instantiate(this.cardListVisualizer) as CardListVisualizer;
                cardListVisualizer.transform.SetParent(rewardVisualizer.transform.parent, false);
                cardListVisualizer.transform.SetAsFirstSibling();

                cardListVisualizer.Initialize(rewards.CardRewards);
                visualizers.Add(cardListVisualizer);
            }

            for (int i = 0; i < rewards.PackRewards.Count; i++)
            {
                RewardVisualizer visualizer = Instantiate(rewardVisualizer) as RewardVisualizer;
                visualizer.transform.SetParent(rewardVisualizer.transform.parent, false);
                visualizer.transform.SetAsFirstSibling();

                visualizer.Initialize(rewards.PackRewards[i]);
                visualizers.Add(visualizer);

                if(!string.IsNullOrEmpty(RewardText))
                    RewardText += "\n";

                // Pack names are looked up under "chest-" plus the pack id, which is not
                // lower-cased.
                RewardText += string.Format(template, rewards.PackRewards[i].Amount, localizationService.Reference.GetString(string.Concat("chest-", rewards.PackRewards[i].PackId)));
            }
        }

        public void Initialize (QuestData item)
        {
            // A null quest leaves everything as it was.
            if(item == null)
                return;

            Initialize(item.Rewards);
        }
    }
}
