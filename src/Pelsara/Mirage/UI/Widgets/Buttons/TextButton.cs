/*
 * Wraps a UI Button with an optional label, an image and a click sound. Awake hooks the sound to
 * every click. SetData adds a callback and sets the label, localized when the data asks for it.
 * ResetData removes every runtime listener, the Awake sound listener included, and clears the
 * label.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
    public class TextButton : MonoBehaviour
    {
        ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

        [SerializeField]
        Button button;
        [SerializeField]
        TextMeshProUGUI textField;
        [SerializeField]
        Image image;

		[SerializeField]
		AudioGroup onClickAudio;

		public AudioGroup OnClickAudio
		{
			get { return onClickAudio; }
			set { onClickAudio = value; }
		}
		
		void Awake()
		{
			Button.onClick.AddListener(PlaySound);
		}
		
		void PlaySound()
		{
			onClickAudio.PlayRandom();
		}

        /// <summary>
        /// Uses the assigned button, or else the first Button found on this object or its children,
        /// and caches it.
        /// </summary>
        public Button Button
        {
            get
            {
                if (button == null)
                    button = GetComponentInChildren<Button>();

                return button;
            }
        }

        public void SetText(string text)
        {
            if (textField == null)
                return;

            // Empty or null text hides the label and leaves its previous string in place; SetImage
            // does the same for a null sprite.
            textField.gameObject.SetActive(!string.IsNullOrEmpty(text));

            if (!string.IsNullOrEmpty(text))
                textField.text = text;
        }

        public void SetImage(Sprite sprite)
        {
            if (image == null)
                return;

            image.gameObject.SetActive(sprite != null);

            if (sprite != null)
                image.sprite = sprite;
        }

        public void SetColor(Color color)
        {
            if (textField == null)
                return;

            textField.color = color;
        }

        public void SetData(ButtonData buttonData)
        {
            // Listeners pile up across calls; only ResetData clears them.
            button.onClick.AddListener(() => { buttonData.Callback(); });

            if (buttonData.Localize)
                textField.text = localization.Reference.GetString(buttonData.Label);
            else
                textField.text = buttonData.Label;
        }

        public void ResetData()
        {
            button.onClick.RemoveAllListeners();
            textField.text = string.Empty;
        }
    }
}
