/*
 * Lists the stages of the group selected in CampaignService as buttons and plays the stage that is
 * clicked. On show it sets the campaign game type, decides back-button visibility from tutorial
 * progress, applies the matching CampaignVisualsForId entry, fills the layout with one visualizer
 * per stage, and restarts a slide-in sequence built at initialization. Focus and unfocus toggle
 * the button layout, and focus staggers each button's transition to begin after the time left in
 * the slide-in. Hide clears the layout.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
	/// <summary>
	/// Inspector entry that maps a group's database id to its name and description localization
	/// keys, its background and its sprites.
	/// </summary>
	[Serializable]
	public class CampaignVisualsForId
	{
		public string databaseId;
		public string nameKey;
		public Camera.Background bg;
		public Sprite icon;
		public Sprite bgVisuals;
		public string descriptionKey;
	}
	
	public class CampaignStageWindow : Window, IOnWindowUnfocus, IOnWindowFocus, IOnWindowHide, IOnWindowShow, IOnWindowInitialized, IOnBackButtonPressed
	{
		private ServiceReference<CampaignService> campaignService;
		private ServiceReference<GameDataService> gameDataService;
		private ServiceReference<ILocalizationService> localization;
		private ServiceReference<BackgroundController> backgroundController;

		[SerializeField]
		private CampaignVisualsForId[] visualsPerId;
		
		[SerializeField]
		private TextButtonSubPrefab backButton;

		[SerializeField]
		private GameObject campaignButtonVisualizerPrefab;

		[SerializeField]
		private LayoutGroup buttonLayoutGroup;

		[SerializeField]
		private Image kingdomIcon;
		
		[SerializeField]
		private TextMeshProUGUI kingdomName;
		
		[SerializeField]
		private Image kingdomGraphics;

		[SerializeField]
		private TextMeshProUGUI kingdomDescription;

		/// <summary>
		/// Created only in debug builds, to dim the back button that stays reachable there before
		/// the tutorial is finished.
		/// </summary>
		private CanvasGroup debugBackButtonCanvasGroup;
		
		/// <summary>
		/// Replaced by Populate on every OnWindowShow; OnWindowFocus iterates it, so it is null
		/// until the window has been shown once.
		/// </summary>
		private List<CampaignButtonVisualizer> buttons;

		private Sequence openSequence;

		private ServiceReference<IGameService> gameService;

		public void OnWindowInitialized(Window window)
		{
			backButton.Instance.Button.onClick.AddListener(OnBackButtonClicked);
			
			openSequence = DOTween.Sequence();

			openSequence.SetAutoKill(false);

			openSequence.Append(
				transform.DOMove(transform.position + Vector3.up * -15f, 0.35f).From());
			
			if (UnityEngine.Debug.isDebugBuild)
				debugBackButtonCanvasGroup = backButton.gameObject.AddComponent<CanvasGroup>();
		}

		private void OnCampaignButtonCreated(CampaignButtonVisualizer campaignButtonVisualizer)
		{
			// Each created visualizer forwards its click directly to PlayStage.
			campaignButtonVisualizer.OnCampaignButtonClickEvent += OnCampaignButtonClicked;
		}

		private void OnCampaignButtonClicked(CampaignStage campaignStage)
		{
			campaignService.Reference.PlayStage(campaignStage);
		}

		private void OnBackButtonClicked()
		{
			Close();
		}

		private void Populate()
		{
			buttons =
				buttonLayoutGroup.Populate<CampaignStage, CampaignButtonVisualizer>(campaignService.Reference.SelectedGroup.Stages,
				                           campaignButtonVisualizerPrefab, OnCampaignButtonCreated);
		}

		public void OnWindowShow()
		{
			gameDataService.Reference.GameType = GameType.Campaign;
			
			// Before the tutorial campaign is finished, the back button shows only in debug
			// builds, dimmed to 0.2 alpha; after that it is always shown at full alpha.
			if (!campaignService.Reference.TutorialCampaignFinished())
			{
				if (UnityEngine.Debug.isDebugBuild && debugBackButtonCanvasGroup != null)
					debugBackButtonCanvasGroup.alpha = 0.2f;
				
				backButton.gameObject.SetActive(UnityEngine.Debug.isDebugBuild);
			}
			else
			{
				if (UnityEngine.Debug.isDebugBuild && debugBackButtonCanvasGroup != null)
					debugBackButtonCanvasGroup.alpha = 1.0f;
				
				backButton.gameObject.SetActive(true);
			}

			// Matches on SelectedGroup.Id; when no entry matches the previous visuals remain, and
			// when several match the last one wins.
			for (int i = 0; i < visualsPerId.Length; i++)
			{
				if (visualsPerId[i].databaseId == campaignService.Reference.SelectedGroup.Id)
				{
					kingdomIcon.sprite      
						= visualsPerId[i].icon;
					
					kingdomName.text
						= localization.Reference.GetString(visualsPerId[i].nameKey).ToUpper();
					
					kingdomDescription.text  
						= localization.Reference.GetString(visualsPerId[i].descriptionKey).ToUpper();
					
					backgroundController.Reference.SetBackground(visualsPerId[i].bg);
					kingdomGraphics.sprite = visualsPerId[i].bgVisuals;
				}
			}
			
			Populate();

			// Because auto-kill is off, the same slide-in replays from its start on every show.
			openSequence.Restart();			
		}
		
		public void OnWindowHide()
		{
			buttonLayoutGroup.Clear();
		}

		public void OnWindowUnfocus()
		{
			buttonLayoutGroup.gameObject.SetActive(false);
		}

		public void OnWindowFocus()
		{
			buttonLayoutGroup.gameObject.SetActive(true);
			
			// Time left in the slide-in, loops included. For example, a duration of 0.35 and an
			// elapsed time of 0.1 give 0.25, so the buttons start at 0.25, 0.387, 0.524 seconds
			// and so on.
			float remainingTime = openSequence.Duration(true) - openSequence.Elapsed(true);
			
			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].TransitionIn(remainingTime + 0.137f * i);
			}
		}

		public void OnBackButtonPressed()
		{
			// When the back button is hidden (tutorial unfinished in a release build), the
			// hardware back button instead offers to quit the application, and cancel does
			// nothing.
			if (backButton.Instance.isActiveAndEnabled)
			{
				backButton.Instance.Button.onClick.Invoke();
			}
			else
			{
				InfoPopupWindow.ShowConfirmOrCancel("Message", localization.Reference.GetString("game_quit"),
				                                    delegate { Application.Quit(); }, 
				                                    delegate {  });
			}
		}
	}
}
