/*
 * Shows a short banner message, localizing the string first unless told not to, and plays a
 * warning sound with it. Show runs one DOTween sequence: the text slides in from x = -200 to 0
 * while the canvas group fades in, holds for a second, then slides out to x = 200 while fading
 * out. Awake registers the component with the service locator and hides the canvas. Only one
 * message plays at a time.
 */
namespace Pelsara.Mirage.UI.Windows.Gameplay
{
    using DG.Tweening;
    using Pelsara.Mirage.UI.Visualizers;
    using System;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.Audio;
    using Pelsara.Framework.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class GameplayMessageService : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Text text;

        [SerializeField]
        private Image backGround;

        [SerializeField]
        private AudioContext warningAudio;

        private Sequence sequence;

        private ServiceReference<ILocalizationService> localizationService;

        private void Awake()
        {
            ServiceLocator.Instance.RegisterInstance<GameplayMessageService>(this);

            this.canvasGroup.alpha = 0;
        }

        public void Show(string text, bool localize = true)
        {
            // A call made while the previous sequence is still playing is dropped, not queued.
            if (this.sequence != null && this.sequence.IsPlaying())
            {
                return;
            }

            if (localize)
            {
                // The incoming string is used as a lookup key for the localization service.
                text = this.localizationService.Reference.GetString(text);
            }

            this.warningAudio.Play();

            this.sequence = DOTween.Sequence();

            // The text is reset to the left start point on every call, because the previous
            // message left it at x = 200.
            var position = this.text.transform.localPosition;
            position.x = -200f;

            this.text.transform.localPosition = position;
            // The text is assigned, in upper case, by a callback at the start of the sequence.
            this.sequence.AppendCallback(new TweenCallback(() => { this.text.text = text.ToUpper(); }));
            // Join runs with the step before it, so the fade-in takes 0.2s inside the 0.4s
            // slide-in. The fade-out likewise ends halfway through the slide-out. Total length is
            // about 1.8s.
            this.sequence.Append(this.canvasGroup.DOFade(1, 0.2f));
            this.sequence.Join(this.text.transform.DOLocalMoveX(0, 0.4f));
            this.sequence.AppendInterval(1.0f);
            this.sequence.Append(this.text.transform.DOLocalMoveX(200, 0.4f));
            this.sequence.Join(this.canvasGroup.DOFade(0, 0.2f));
            this.sequence.Play();
        }
    }
}
