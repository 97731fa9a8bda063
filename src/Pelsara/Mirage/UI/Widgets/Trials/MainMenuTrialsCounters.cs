/*
 * Counts won and lost trials in the trials service's TrialProgress when the window is shown and
 * writes both totals to UI Text. States other than Trial_Won and Trial_Lost count toward neither
 * total, an empty list shows 0 and 0, and the values are not refreshed while the window stays
 * open.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer.Trials;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Trials
{
    public class MainMenuTrialsCounters : MonoBehaviour, IOnWindowShow
    {
        [SerializeField]
        private Text winCounter;

        [SerializeField]
        private Text lossCounter;

        private ServiceReference<ITrialsService> trialsService;

        public void OnWindowShow()
        {
            int wins = 0;
            int losses = 0;
            for (int i = 0; i < trialsService.Reference.TrialProgress.Count; i++)
            {
                if (trialsService.Reference.TrialProgress[i] == TrialState.Trial_Won)
                {
                    wins++;
                }
                if (trialsService.Reference.TrialProgress[i] == TrialState.Trial_Lost)
                {
                    losses++;
                }
            }
            winCounter.text = wins.ToString();
            lossCounter.text = losses.ToString();
        }
    }
}
