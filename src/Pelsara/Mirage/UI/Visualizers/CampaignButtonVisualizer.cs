/*
 * Shows one campaign stage as a clickable button. OnInitialize hooks the click, the
 * language-change event and the reward visualizer. OnDisplay paints the name, the tint and the
 * progress markers from the stage's Progress, and OnReset undoes those hooks and destroys the
 * button. Clicks reach OnCampaignButtonClickEvent with the stage, and a language change redraws
 * the button so the name is looked up again.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Campaign;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class CampaignButtonVisualizer : DataVisualizer<CampaignStage> {

        private ServiceReference<CampaignService> campaignService = new ServiceReference<CampaignService> ();

        /// <summary>
        /// This is a plain delegate field, so any caller may assign or invoke it; OnReset sets it
        /// to null so listeners do not outlive the button.
        /// </summary>
        public Action<CampaignStage> OnCampaignButtonClickEvent;

        /// <summary>
        /// Tint per group id: OnDisplay uses the entry whose id equals the Id of the campaign
        /// service's selected group.
        /// </summary>
        [SerializeField]
        private ColorForId[] colors;

        [SerializeField]
        private Color lockedColor;
        
        [SerializeField]
        private TextMeshProUGUI nameText;

        [SerializeField]
        private Image checkmark;

        [SerializeField]
        private Image highlight;

        [SerializeField]
        private Image locked;

        [SerializeField]
        private RewardCollectionVisualizer rewardVisualizer;

        [SerializeField]
        private Button button;

        [SerializeField]
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Prepended to the stage Id to build the name key, so prefix "stage-" with Id 3 would look
        /// up "stage-3".
        /// </summary>
        [SerializeField]
        private string localizationPrefix;

        private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService> ();

        protected override void OnInitialize(CampaignStage campaignButtonData)
        {
            // Paired with the unsubscribe in OnReset, which keeps the service from calling back
            // into a destroyed button.
            localization.Reference.OnLanguageChangeEvent += OnLanguageChanged;

            button.onClick.AddListener(DispatchOnCampaignButtonClickEvent);
            rewardVisualizer.Initialize(campaignButtonData.Reward);
        }

        protected override void OnDisplay()
        {
            button.interactable = Item.Progress != Progress.Locked;
        
            nameText.text = localization.Reference.GetString(localizationPrefix + Item.Id);

            // There is no break, so if several entries share the selected group's id the last one
            // wins; with no match, the graphic keeps whatever color it already had.
            for (int i = 0; i < colors.Length; i++) {
                if (colors[i].id == campaignService.Reference.SelectedGroup.Id) {
                    button.targetGraphic.color = colors[i].color;
                }
            }

            checkmark.gameObject.SetActive(Item.Progress == Progress.Completed);
            highlight.gameObject.SetActive(Item.Progress == Progress.Available);
            locked.gameObject.SetActive(Item.Progress == Progress.Locked);

            // Runs after the group tint, so a locked stage shows lockedColor whatever its group.
            if (Item.Progress == Progress.Locked) {
                button.targetGraphic.color = lockedColor;
            }

            rewardVisualizer.Display();
        }

        public void TransitionIn(float delay = 0f) {
            // From() makes the fade run from alpha 0 up to the group's current alpha over half a
            // second, starting after delay.
            canvasGroup.DOFade(0f, 0.5f).SetDelay(delay).From();
        }

        protected override void OnReset()
        {
            localization.Reference.OnLanguageChangeEvent -= OnLanguageChanged;

            OnCampaignButtonClickEvent = null;
            button.onClick.RemoveAllListeners();

            rewardVisualizer.Reset();

            // Reset ends in destruction, so this button is not reused after a reset.
            Destroy(gameObject);
        }

        private void OnLanguageChanged(ILocalizationService obj)
        {
            Display();
        }

        private void DispatchOnCampaignButtonClickEvent()
        {
            if (OnCampaignButtonClickEvent != null) {
                OnCampaignButtonClickEvent(Item);
            }
        }
    }
}
