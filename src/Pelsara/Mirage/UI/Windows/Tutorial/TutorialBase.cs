/*
 * Base for tutorials. StartTutorial and EndTutorial first run the subclass hook and then raise the
 * matching event. EndTutorialStep reports a step to analytics under the subclass's TutorialId. A
 * subclass may call StartTutorial more than once to move through its steps.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Analytics;
using System;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Tutorial
{
	public abstract class TutorialBase : MonoBehaviour
	{
		protected readonly ServiceReference<IWindowService> windowService;
		private readonly ServiceReference<KongAnalyticsService> analyticsService;

		protected abstract string TutorialId { get; }

		/// <summary>
		/// Looked up through the window service on every access; it is not cached.
		/// </summary>
		protected TutorialWindow tutorialWindow => windowService.Reference.GetWindow<TutorialWindow>();

		public event Action OnTutorialStartedEvent;

		public event Action OnTutorialEndedEvent;

		public void StartTutorial()
		{
			OnTutorialStarted();
			OnTutorialStartedEvent.Dispatch();
		}

		public void EndTutorial()
		{
			OnTutorialEnded();
			OnTutorialEndedEvent.Dispatch();
		}

		protected void EndTutorialStep(string description, int step, bool isFinal = false)
		{
			analyticsService.Reference.TutorialStepEnds(TutorialId, description, step, isFinal);
		}

		protected abstract void OnTutorialStarted();

		protected abstract void OnTutorialEnded();
	}
}
