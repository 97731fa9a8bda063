/*
 * Shows a card as a compact deck-list row. The row has an upper-case localized name, a background
 * tinted by kingdom and card type, and outline images that signal whether the card can be fused up
 * a level with the current stone supply. It can be pooled, creating itself on pooling, and offers
 * alpha control either directly or through one tracked fade tween.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Pooling;
using DG.Tweening;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class DeckCardVisualizer : DataVisualizer<IVisualizableAsCard>, IOnPool {
        private ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();
        private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService> ();
        private ServiceReference<IResourceService> resourceService = new ServiceReference<IResourceService> ();

        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private TextMeshProUGUI nameText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Image[] outlineImages;

        [SerializeField]
        private Color upgradeGlow;

        [SerializeField]
        private Color fusionSoneGlow;

        private CollectionCard collectionCard;
        private Tweener fadeTween;

        protected override void OnInitialize(IVisualizableAsCard collectionCard) {
            // The cast requires a CollectionCard; any other IVisualizableAsCard throws
            // InvalidCastException here.
            this.collectionCard = (CollectionCard)collectionCard;
        }

        public void OnPool()
        {
            Create();
        }

        protected override void OnDisplay() {
            nameText.text = localization.Reference.GetString(collectionCard.CardTemplate.LocalizationKey + "-name").ToUpper();
            // Rebuilds the text mesh at once, so anything measuring the text in this frame sees
            // the new name.
            nameText.ForceMeshUpdate();

            SetBackgroundColor();
            SetHighlight();
        }

        protected override void OnReset()
        {
            base.OnReset();

            // Undoes any SetAlpha or Fade so a reused row starts fully visible.
            canvasGroup.alpha = 1f;
        }

        private void SetBackgroundColor() {
            backgroundImage.color = (Color)collectionCard.Kingdom.GetVisuals().GetCardColors(collectionCard.CardType).lightColor;
        }

        private void SetHighlight() {
            bool needsStones;
            bool isUpgradable = IsUpgradable(out needsStones);

            for (int i = 0; i < outlineImages.Length; i++) {
                // All outline images share one color and one visibility, both taken from
                // IsUpgradable.
                outlineImages[i].color = needsStones ? fusionSoneGlow : upgradeGlow;
                outlineImages[i].gameObject.SetActive(isUpgradable);
            }
        }

        private bool IsUpgradable(out bool needsStones) {
            needsStones = false;

            // Same rule as the collection view: level 5 is the cap, and the missing experience
            // times the truncated fuse ratio is compared with the wild card count.
            if (Item.Level == 5) {
                return false;
            }

            int stonesAmount = resourceService.Reference.GetAmount<WildCard>();
            
            float fuseRatio = GeneralConfig.GetFuseRatio(Item.Rarity);
            int missingAmount = Mathf.Max(0, collectionCard.TargetExperience - collectionCard.CurrentExperience) * (int)fuseRatio;

            needsStones = missingAmount != 0;
            
            return stonesAmount >= missingAmount;
        }

        public void SetAlpha(float alpha) {
            canvasGroup.alpha = alpha;
        }

        public void Fade(float duration, float alpha, float delay = 0) {
            if(fadeTween != null) {
                // Kill(true) completes the running fade first, so its target alpha is applied
                // before the new tween starts from there.
                fadeTween.Kill(true);
            }

            fadeTween = canvasGroup.DOFade(alpha, duration).SetDelay(delay);
        }
    }
}
