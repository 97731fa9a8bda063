/*
 * A tutorial text balloon that sets its title and description, optionally through the localization
 * service, and pops in or out with a short DOTween sequence. balloonTween holds the one running
 * sequence, so Show and Hide kill it before starting their own, which keeps the two animations
 * from overlapping.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Tutorial
{
    public class TextBalloon : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        private DG.Tweening.Sequence balloonTween = null;
        private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

        public void SetContent(string title, string description, bool localized = false)
        {
            // When localized is true, title and description are treated as keys and replaced by
            // the strings looked up for them.
            if (localized == true)
            {
                title = localization.Reference.GetString(title);
                description = localization.Reference.GetString(description);
            }
            titleText.text = title;
            descriptionText.text = description;
        }

        public void Show()
        {
            if (balloonTween != null)
            {
                balloonTween.Kill();
            }
            gameObject.SetActive(true);
            canvasGroup.alpha = 0f;
            balloonTween = DG.Tweening.DOTween.Sequence();

            // Starts at 80% scale and alpha 0, then over 0.2 s scales to full size with an OutBack
            // overshoot while fading in to 1.
            transform.localScale = Vector3.one * 0.8f;
            balloonTween.Append(transform.DOScale(Vector3.one, 0.2f).SetEase(DG.Tweening.Ease.OutBack));
            balloonTween.Join(canvasGroup.DOFade(1f, 0.2f));

            // SetUpdate(true) keeps the pop-in running while Time.timeScale is 0, as during
            // Stage1Tutorial's combat pause.
            balloonTween.SetUpdate(true).Play();
        }

        public void Hide()
        {
            if (balloonTween != null)
            {
                balloonTween.Kill();
            }

            balloonTween = DG.Tweening.DOTween.Sequence();

            // Scale is snapped to 0.8 and held there while the alpha fades over 0.2 s; the object
            // is deactivated only after the fade.
            transform.localScale = Vector3.one * 0.8f;
            balloonTween.Append(transform.DOScale(Vector3.one * 0.8f, 0.2f));
            balloonTween.Join(canvasGroup.DOFade(0f, 0.2f));
            balloonTween.AppendCallback(() =>
            {
                gameObject.SetActive(false);
            });
            
            balloonTween.Play();
        }
    }
}
