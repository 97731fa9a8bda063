/*
 * Base for the stage tutorials: it supplies the serialized tutorial and stage ids, caches the
 * TutorialWindow that subclasses use as tutorialWidgets, and switches two gameplay controls for as
 * long as the tutorial runs. Subclasses call base.OnTutorialStarted so those settings apply, and
 * OnTutorialEnded sets both back to true.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.UI.Windows.Gameplay;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Tutorial
{
    public class StageTutorial : TutorialBase
    {
        [SerializeField] private string tutorialId;
        protected override string TutorialId
        {
            get
            {
                return this.tutorialId;
            }
        }

        [SerializeField] private string stageID;
        public string StageID
        {
            get
            {
                return this.stageID;
            }
        }
        [SerializeField] private bool disableDoneButtonWhenActionsLeft = true;

        [SerializeField] private bool refreshCardEnabled;

        private ServiceReference<IWindowService> windowManager = new ServiceReference<IWindowService>();
        protected TutorialWindow tutorialWidgets;
        private ServiceReference<PlayerCardVisualsController> playerCardController = new ServiceReference<PlayerCardVisualsController>();
        private ServiceReference<KongAnalyticsService> analyticsService = new ServiceReference<KongAnalyticsService>();

        private void Awake()
        {
            // tutorialWidgets is set once here, when the component awakes.
            tutorialWidgets = windowManager.Reference.GetWindow<TutorialWindow>();
        }

        protected override void OnTutorialStarted()
        {
            // With the default disableDoneButtonWhenActionsLeft of true this sets
            // ShowButtonWhenActionsLeft to false; the bin controller follows refreshCardEnabled,
            // which defaults to false.
            DoneButtonController.instance.ShowButtonWhenActionsLeft = !disableDoneButtonWhenActionsLeft;
            playerCardController.Reference.BinController.Enabled = refreshCardEnabled;
        }

        protected override void OnTutorialEnded()
        {
            DoneButtonController.instance.ShowButtonWhenActionsLeft = true;
            playerCardController.Reference.BinController.Enabled = true;
        }

        private void OnBackButtonPressed()
        {
            // The tutorial object stays active only while the gameplay window has focus.
            this.gameObject.SetActive(windowManager.Reference.FocussedWindow.ID == WindowID.GameplayWindow);
        }
    }
}
