/*
 * Asks the player for feedback after a won game. OnGameSceneStart checks the config and
 * FeedbackController, then waits for the win transition and then for the next showing of the main
 * menu window before opening a chain of localized questions. Each answer either shows the next
 * question, opens the store review page or the support window, or closes the window. Once the
 * questions are shown, the controller records that the player was asked, so later checks return
 * false.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.TweakPanel;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.StateMachine.Game;
using Pelsara.Mirage.UI.Widgets.Buttons;
using TMPro;
using Pelsara.Mirage.Native.CrossPlatform;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Localization;

namespace Pelsara.Mirage.UI.Windows.Feedback
{

	[TweakableClass("General")]
	public class FeedbackWindow : Window, IOnGameSceneStart
	{
		#region Editor

		[SerializeField]
		private TextMeshProUGUI textField;

		[SerializeField]
		private TextButton buttonPrefab;

		[SerializeField]
		private Transform buttonRoot;

		#endregion

		#region Members

		private FeedbackController feedbackController;

		private KongregateAPI kongregate = KongregateAPI.GetAPI();
		
		private List<TextButton> buttons = new List<TextButton>();

		private ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();

		private ServiceReference<GameDataService> gameDataService = new ServiceReference<GameDataService>();

		private ServiceReference<ITweakPanelService> tweakPanelService = new ServiceReference<ITweakPanelService>();

		private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();
		
		#endregion	

		#region Start

		public void OnGameSceneStart()
		{
			if(Debug.isDebugBuild)
			{
				tweakPanelService.Reference.RegisterTweakableObject(this);
			}
			feedbackController = new FeedbackController();

            bool active;
            bool gotValue = GeneralConfig.GetFeedbackActive(out active);

			// Even if there is no config we always want to ask for feedback.
            active = !gotValue || active;

            // Without a config the question is always enabled, and it needs 3 active days within 7
            // days.
            int periodNeeded = gotValue ? GeneralConfig.GetFeedbackActiveDaysNeeded() : 3;
            int checkPeriod = gotValue ? GeneralConfig.GetFeedbackCheckPeriodDays() : 7;

            bool shouldAskFeedback = active && feedbackController.ShouldAskFeedback(periodNeeded, checkPeriod);

			if(shouldAskFeedback)
			{
				// The handlers below remove themselves, so each subscription starts the questions
				// at most once.
				gameStateMachine.Reference.GetTransition<WinGameTransition>().OnStartTransitionEvent += OnWinGameTransition;
			}
		}
		
		private void OnWinGameTransition()
		{
			var transition = gameStateMachine.Reference.GetTransition<WinGameTransition>();
			transition.OnStartTransitionEvent -= OnWinGameTransition;
			
			// Removing before adding keeps a single subscription if a second win happens before
			// the main menu shows.
			windowService.Reference.GetWindow(WindowID.MainMenuWindow).OnShowEvent -= OnShowMainMenuEvent;
			windowService.Reference.GetWindow(WindowID.MainMenuWindow).OnShowEvent += OnShowMainMenuEvent;
		}
		
		private void OnShowMainMenuEvent(IWindow window)
		{
			windowService.Reference.GetWindow(WindowID.MainMenuWindow).OnShowEvent -= OnShowMainMenuEvent;
			
			StartFeedbackSequence();
			// Marks the question as asked, so FeedbackController returns false from now on.
			feedbackController.AskedForReview();
		}
		
		/// <summary>
		/// In debug builds this is also a tweak panel action, which starts the questions without
		/// any date checks.
		/// </summary>
		[TweakAction]
		private void StartFeedbackSequence()
		{
			// When activating it via tweakpanel, also open the window.
			windowService.Reference.Open(ID);
			
			// We now show the first question of a sequence of questions in this window.
			
			ShowPopup("feedback_start", new ButtonData("feedback_yes", OpenLikeQuestion), new ButtonData("feedback_notreally", OpenDislikeQuestion));
		}

		private void OpenLikeQuestion()
		{
			ShowPopup("feedback_yesresponse", new ButtonData("feedback_agreerating", OpenStoreRatingPage), new ButtonData("feedback_norating", ClosePopup));
		}

		private void OpenDislikeQuestion()
		{
			// Disliking the game offers three choices: the support window, the store page, or
			// cancel.
			ShowPopup("feedback_noresponse", new ButtonData("feedback_leavefeedback", OpenEmailPopup), new ButtonData("feedback_rate", OpenStoreRatingPage), new ButtonData("generic_cancel", ClosePopup));
		}

		private void OpenStoreRatingPage()
		{
			StorePage.OpenReviewPage();
			Close();
		}

		private void OpenEmailPopup()
		{
			kongregate.Mobile.OpenKongregateWindow("support");
            Close();
		}

		private void ClosePopup()
		{
			Close();
		}

		/// <summary>
		/// Buttons are pooled: existing ones are reused by index, missing ones are instantiated
		/// under buttonRoot, and surplus ones stay hidden. For example, a three-button question
		/// followed by a two-button one leaves the third button inactive.
		/// </summary>
		private void ShowPopup(string text, params ButtonData[] buttonData)
		{
			textField.text = localization.Reference.GetString(text);

			ResetButtons();

			for(int i = 0; i < buttonData.Length; i++)
			{
				TextButton button;
				if(i >= buttons.Count)
				{
					button = Instantiate(buttonPrefab);
					buttons.Add(button);
					button.transform.SetParent(buttonRoot, false);
				}
				else
				{
					button = buttons[i];
				}
				button.SetData(buttonData[i]);
				button.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Clears and hides every pooled button before the next question fills them.
		/// </summary>
		private void ResetButtons()
		{
			for(int i = 0; i < buttons.Count; i++)
			{
				buttons[i].ResetData();
				buttons[i].gameObject.SetActive(false);
			}
		}

		#endregion

	}
}
