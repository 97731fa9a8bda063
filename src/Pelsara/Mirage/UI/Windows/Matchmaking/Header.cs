/*
 * Animates a waiting label: the localized message followed by zero to three dots, advancing every
 * half second while the window is shown. The key is built once at initialization and localized
 * again on each show. The routine stops on hide.
 */
using Pelsara.Framework.Localization.UI;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Matchmaking
{
    public class Header : MonoBehaviour, IOnWindowHide, IOnWindowShow, IOnWindowInitialized
    {
        [SerializeField]
        private TextMeshProUGUI labelText;
        [SerializeField]
        private string messageKey;

        private LocalizationKey key;

        private string message = string.Empty;

        private Routine animationRoutine;

        private int currentIndex;

        public void OnWindowInitialized(Window window)
        {
            key = new LocalizationKey(messageKey);
        }

        public void OnWindowShow()
        {
            // Localized on every show so that a language change is applied the next time the
            // window opens.
            message = key.Localize();
            currentIndex = 0;
            animationRoutine = Routine.Start(AnimationEnumerator(), this);
        }

        public void OnWindowHide()
        {
            animationRoutine.Stop();
        }

        private IEnumerator AnimationEnumerator()
        {
            while (true)
            {
                string labelText = message;

                for (int i = 0; i < currentIndex;i++)
                {
                    labelText += ".";
                }

                this.labelText.text = labelText;

                // The count cycles 0, 1, 2, 3, 0, so the label reads "Msg", "Msg.", "Msg..",
                // "Msg...", and then starts again.
                currentIndex = (currentIndex + 1) % 4;

                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
