/*
 * While its window is shown, cycles endlessly through card lore entries. Each entry shows card
 * art, title and lore text with staggered fades and slides. Entries come out in random order with
 * no repeats until every entry has been shown, and then the pool refills. The routine starts in
 * OnWindowShown and stops in OnWindowHide. Each card's big background sprite is taken with
 * Get(this) and released with Unload(this) once it has faded out.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Enums;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Matchmaking
{
    public class MatchmakingCardLoreVisualizer : DataVisualizer<IVisualizableAsCard>, IOnWindowHide, IOnWindowShown
    {
        [SerializeField]
        private Image cardArtImage;
        [SerializeField]
        private TextMeshProUGUI cardTitle;
        [SerializeField]
        private TextMeshProUGUI cardLore;

        private ServiceReference<ICardConfigManager> cardConfigService;
        private ServiceReference<ILocalizationService> localization;

        private Routine showCardRoutine;
        private ServiceReference<VisualsManager> visualsManager;

        /// <summary>
        /// Holds the entries not yet shown in the current pass. When it is empty, it is refilled
        /// with every CardLoreDataItem value.
        /// </summary>
        List<CardLoreDataItem> cardLoreList = new List<CardLoreDataItem>();

        public void OnWindowHide()
        {
            // The routine may be missing or already stopped if the window hides before
            // OnWindowShown ran.
            if (showCardRoutine != null && showCardRoutine.Running)
            {
                showCardRoutine.Stop();
            }
        }

        public void OnWindowShown()
        {
            showCardRoutine = Routine.Start(ShowCardEnumerator(), this);
        }

        private void ResetDisplay()
        {
            cardArtImage.color = new Color(1f, 1f, 1f, 0f);
            cardTitle.text = string.Empty;
            cardLore.text = string.Empty;
            // The texts start 20 units left of their rest position. They slide in to x = 0 and
            // slide out to x = 20, while y stays fixed.
            cardTitle.rectTransform.anchoredPosition = new Vector2(-20f, 384f);
            cardLore.rectTransform.anchoredPosition = new Vector2(-20f, 141f);
            cardTitle.alpha = 0f;
            cardLore.alpha = 0f;
        }

        private IEnumerator ShowCardEnumerator()
        {
            ResetDisplay();
            
            CardLoreDataItem randomCardLore = null;

            while (true)
            {
                if (cardLoreList.Count == 0)
                {
                    cardLoreList.AddRange(Enum<CardLoreDataItem>.Values);
                }

                // After a refill, the pool contains the entry that was just shown again. Removing
                // it keeps the same card from appearing twice in a row across passes.
                if(randomCardLore != null && cardLoreList.Contains(randomCardLore))
                {
                    cardLoreList.Remove(randomCardLore);
                }

                randomCardLore = cardLoreList.Random();
                // Removing the picked entry keeps it from returning before the pool is exhausted.
                cardLoreList.Remove(randomCardLore);
                
                var cardTemplate = cardConfigService.Reference.GetCardTemplate(randomCardLore.CardID);

                cardArtImage.sprite = cardTemplate.Visuals.CardBackgroundBig.Get(this);
                // The title key is the template's LocalizationKey with "-name" appended.
                cardTitle.text = localization.Reference.GetString(string.Format("{0}-name", cardTemplate.LocalizationKey));
                cardLore.text = localization.Reference.GetString(randomCardLore.Tip);

                // The waits in one loop add up to 1.25 s plus ScreenTime. For example, ScreenTime
                // 4 gives 5.25 s per card, and the art fade-in overlaps the title and lore
                // entrances.
                cardArtImage.DOFade(1f, 0.5f);
                yield return new WaitForSeconds(.25f);

                cardTitle.rectTransform.DOAnchorPosX(0f, 0.5f);
                cardTitle.DOAlpha(1f, 0.25f);
                yield return new WaitForSeconds(.25f);

                cardLore.rectTransform.DOAnchorPosX(0f, 0.5f);
                cardLore.DOAlpha(1f, 0.25f);
                yield return new WaitForSeconds(randomCardLore.ScreenTime);

                cardArtImage.DOFade(0f, 0.5f);

                cardTitle.rectTransform.DOAnchorPosX(20f, 0.5f);
                cardTitle.DOAlpha(0f, 0.25f);
                yield return new WaitForSeconds(.25f);

                cardLore.rectTransform.DOAnchorPosX(20f, 0.5f);
                cardLore.DOAlpha(0f, 0.25f);
                yield return new WaitForSeconds(0.5f);

                // Released only after the exits. The 0.75 s of waits since the art fade-out began
                // covers its 0.5 s tween.
                cardTemplate.Visuals.CardBackgroundBig.Unload(this);

                ResetDisplay();
            }
        }
    }
}
