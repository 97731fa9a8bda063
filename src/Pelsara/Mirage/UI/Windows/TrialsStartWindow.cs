/*
 * Start screen for the trials mode. On show it lists the trial modifiers, prices entry in gold and
 * labels the start button as unlock or continue. A click opens matchmaking directly once trials
 * are unlocked. Otherwise it checks the player's gold against the configured entry cost; if that
 * is enough, it marks trials unlocked, refreshes the button and opens matchmaking.
 */
namespace Pelsara.Mirage.UI.Windows
{
    using Framework.Core.ServiceLocator;

    using Multiplayer.Trials;

    using Resources;

    using UnityEngine;
    using UnityEngine.UI;

    using Configs.General;

    public sealed class TrialsStartWindow : ModeStartWindow
    {
        private ServiceReference<ITrialsService> trialsService = new ServiceReference<ITrialsService>();
        private ServiceReference<IResourceService> resourceService = new ServiceReference<IResourceService>();

        #region Fields
        [SerializeField]
        [Header("Trial Window Fields")]
        private Text descriptionText;

        [SerializeField]
        private Text trialsCostText;

        [SerializeField]
        private GameObject trialsCostObject;

        [SerializeField]
        private Color insufficientFundsTextColor;

        [SerializeField]
        private Color sufficientFundsTextColor;
        #endregion

        private Framework.Routines.Routine updateRoutine;

        #region Callback Routers
        /// <summary>
        /// The second branch needs both a locked state and enough gold; with too little gold the
        /// click does nothing.
        /// </summary>
        protected override void OnStartButtonClick()
        {
            if (trialsService.Reference.Unlocked)
            {
                windowService.Reference.Open(Framework.UserInterface.WindowID.MatchmakingWindow);
            }
            else if (!trialsService.Reference.Unlocked && ValidatePayment<Gold>(GeneralConfig.GetTrialsEntryCost()))
            {
                // Set before SetStartButton(true), which then hides the cost label because trials
                // already count as unlocked.
                trialsService.Reference.Unlocked = true;
                SetStartButton(true);
                UpdateStartButton();
                windowService.Reference.Open(Framework.UserInterface.WindowID.MatchmakingWindow);
            }
        }

        public override void OnWindowShow()
        {
            base.OnWindowShow();

            UpdateDescriptionText();

            UpdateTrialsCost();

            UpdateStartButton();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Joins the modifiers one per line, adding the newline only once text exists, so there is
        /// no leading or trailing break. For example, modifiers A and B give "A", newline, "B". An
        /// empty list leaves the text empty.
        /// </summary>
        private void UpdateDescriptionText()
        {
            descriptionText.text = string.Empty;
            for(int i = 0; i < trialsService.Reference.TrialModifiers.Count; i++)
            {
                if(descriptionText.text.Length > 0)
                    descriptionText.text += '\n';

                descriptionText.text += trialsService.Reference.TrialModifiers[i];
            }
        }

        /// <summary>
        /// Shows the entry cost and colours it by whether current gold covers it. A cost of 100
        /// with exactly 100 gold counts as sufficient, since the check uses &gt;=.
        /// </summary>
        private void UpdateTrialsCost()
        {
            trialsCostText.text = GeneralConfig.GetTrialsEntryCost().ToString();
            if (ValidatePayment<Gold>(GeneralConfig.GetTrialsEntryCost()))
            {
                trialsCostText.color = sufficientFundsTextColor;
            }
            else
            {
                trialsCostText.color = insufficientFundsTextColor;
            }
        }

        /// <summary>
        /// Changes the label only; SetStartButton handles whether the button is enabled.
        /// </summary>
        private void UpdateStartButton()
        {
            if (trialsService.Reference.Unlocked)
            {
                startButton.Instance.SetText("Continue Trials");
            }
            else
            {
                startButton.Instance.SetText("Unlock Trials");
            }
        }

        /// <summary>
        /// Extends the base enable/disable: the cost label shows only when the button is enabled
        /// and trials are still locked.
        /// </summary>
        protected override void SetStartButton(bool value)
        {
            base.SetStartButton(value);

            if (value == false || trialsService.Reference.Unlocked == true)
            {
                trialsCostObject.SetActive(false);
            }
            else
            {
                trialsCostObject.SetActive(true);
            }
        }

        /// <summary>
        /// Compares the held amount of TResource with amount, and equality counts as enough.
        /// </summary>
        private bool ValidatePayment<TResource>(int amount)
            where TResource : Resource
        {
            return resourceService.Reference.GetAmount<TResource>() >= amount;
        }
        #endregion
    }
}
