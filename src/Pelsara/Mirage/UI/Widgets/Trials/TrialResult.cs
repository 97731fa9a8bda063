/*
 * Shows the icon for a TrialState item in fillImage, taking the sprite whose array slot matches
 * the state.
 */
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Multiplayer.Trials;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Trials
{
    public class TrialResult : DataVisualizer<TrialState>
    {
        [SerializeField]
        private Image fillImage;

        [EnumAsIndex(typeof(TrialState))]
        [SerializeField]
        private Sprite[] trialStateIcons;

        protected override void OnDisplay()
        {
            for (int i = 0; i < trialStateIcons.Length; i++)
            {
                // The state's integer value is the array index, so the array needs a slot for each
                // state; a slot left empty hides the image.
                fillImage.sprite = trialStateIcons[(int)Item];
                fillImage.gameObject.SetActive(fillImage.sprite != null);
            }
        }
    }
}
