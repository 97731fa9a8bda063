/*
 * Plays a random sound from the assigned audio group when a Button is clicked or a Toggle changes
 * value. The Button is looked up on this object and its children, but the Toggle only on this
 * object. Listeners are attached in Awake and removed in OnDestroy.
 */
using Pelsara.Framework.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.Audio
{
    public class PlayAudioOnClick : MonoBehaviour
    {
        [SerializeField]
        private AudioGroup onClickAudioGroup;

        private Button button;
        private Toggle toggle;

        public AudioGroup OnClickAudioGroup { get => onClickAudioGroup; set => onClickAudioGroup = value; }

        /// <summary>
        /// The lookup is cached once a Button is found. While none exists, every access searches
        /// again.
        /// </summary>
        private Button Button
        {
            get
            {
                if (button == null)
                {
                    button = GetComponentInChildren<Button>();
                }

                return button;
            }
        }
        private Toggle Toggle
        {
            get
            {
                if (toggle == null)
                {
                    toggle = GetComponent<Toggle>();
                }
                return toggle;
            }
        }

        private void Awake()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(PlaySound);
            }
            if (Toggle != null)
            {
                // Fires on both checking and unchecking, because the new value is ignored.
                Toggle.onValueChanged.AddListener((x) => { PlaySound(); });
            }
        }

        private void OnDestroy()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(PlaySound);
            }

            if (Toggle != null)
            {
                Toggle.onValueChanged.RemoveListener((x) => { PlaySound(); });
            }
        }

        private void PlaySound()
        {
            // activeSelf reads only this object's own flag, so an inactive parent does not stop
            // the sound.
            if (!gameObject.activeSelf) return;

            if (onClickAudioGroup != null)
            {
                onClickAudioGroup.PlayRandom(0);
            }
        }
    }
}
