/*
 * Runs a tutorial one step at a time, with one canvas group per step. Each StartTutorial call
 * fades out the current step, moves to the next one and fades it in. Half a second later it arms
 * tap-to-continue on the TutorialWindow. The tap reports the step to analytics and calls
 * StartTutorial again. After the last step, or when PlayerPrefs already marks the tutorial as
 * seen, EndTutorial records it as seen, hides every step and destroys the object.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Tutorial
{
    [Serializable]
    public class WindowTutorialBalloon
    {
        public string title;
        public string description;
    }

    [Serializable]
    public class TutorialStep
    {
        public CanvasGroup canvasGroup;
        public string description;
    }

    public class WindowTutorial : TutorialBase, IOnBackButtonPressed
    {
        [SerializeField] private string tutorialId;
        [SerializeField] private WindowID windowId;

        [SerializeField] private CanvasGroup[] subTutorials;

        [SerializeField] private TutorialStep[] tutorialSteps;

        /// <summary>
        /// Index of the step now shown. It is -1 before the first StartTutorial call.
        /// </summary>
        private int currentIndex;

        /// <summary>
        /// Formatted with the GameObject's name, not with tutorialId, both when it is read and when
        /// it is written.
        /// </summary>
        private const string PLAYERPREFS_KEY = "tutorial_{0}_seen";

        private readonly ServiceReference<IWindowService> windowManager;
        protected TutorialWindow tutorialWidgets;

        protected override string TutorialId => tutorialId;

        public WindowID WindowID => windowId;

        private void Awake()
        {
            currentIndex = -1;
            tutorialWidgets = windowManager.Reference.GetWindow<TutorialWindow>();
        }

        private void OnTutorialLoaded()
        {
            tutorialWidgets.TapToContinue(() =>
                        {
                            // Analytics steps count from 1. With 3 steps, a tap on index 2 reports
                            // step 3 and marks it as final because 3 >= 3.
                            EndTutorialStep(tutorialSteps[currentIndex].description, currentIndex + 1, currentIndex + 1 >= tutorialSteps.Length);
                            StartTutorial();
                        });
        }

        protected override void OnTutorialStarted()
        {
            // A tutorial that is already marked seen ends at once, without showing any step.
            if (PlayerPrefs.GetInt(string.Format(PLAYERPREFS_KEY, name), 0) == 1)
            {
                EndTutorial();
                return;
            }

            if (currentIndex >= 0)
            {
                tutorialSteps[currentIndex].canvasGroup.DOFade(0, 0.4f);
            }

            ++currentIndex;

            // With 3 steps, the calls that reach index 0, 1 and 2 show a step, and the call that
            // reaches index 3 ends the tutorial.
            if (tutorialSteps.Length == currentIndex)
            {
                EndTutorial();
                return;
            }

            tutorialSteps[currentIndex].canvasGroup.gameObject.SetActive(true);
            tutorialSteps[currentIndex].canvasGroup.DOFade(1, 0.4f);

            // The 0.5 s wait outlasts the 0.4 s fade-in, so the tap only becomes active once the
            // step is fully shown.
            Routine.WaitForSeconds(0.5f, OnTutorialLoaded);
        }

        protected override void OnTutorialEnded()
        {
            PlayerPrefs.SetInt(string.Format(PLAYERPREFS_KEY, name), 1);
            // The 0.6 s destroy delay lets the 0.5 s cleanup below run before the object is gone.
            Destroy(gameObject, 0.6f);
            Routine.WaitForSeconds(0.5f, () =>
                        {
                            for (int i = 0; i < tutorialSteps.Length; i++)
                            {
                                // Null entries or entries without a canvas group are skipped
                                // instead of throwing.
                                if (tutorialSteps[i] == null || tutorialSteps[i].canvasGroup == null)
                                {
                                    continue;
                                }

                                tutorialSteps[i].canvasGroup.alpha = 0;
                                tutorialSteps[i].canvasGroup.gameObject.SetActive(false);
                            }
                        });
        }

        public void OnBackButtonPressed()
        {

        }
    }
}
