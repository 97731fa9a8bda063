/*
 * Pre-game window for the selected campaign stage. It titles itself from the stage id. When the
 * stage overrides the deck, it enables start and swaps deck selection for a not-available notice
 * instead of running the base deck handling. Start launches a singleplayer game through the
 * inherited gameService.
 */
using DG.Tweening;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.UI.Widgets.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Pelsara.Mirage.UI.Windows
{
	public class CampaignStartWindow : ModeStartWindow, IOnWindowShow, IOnWindowInitialized, IOnBackButtonPressed
	{		
		[SerializeField] 
		protected GameObject deckSelect;
		
		[SerializeField]
		private GameObject deckNotAvailable;
		
		[SerializeField]
		private TextButtonSubPrefab backButton;
		
		[SerializeField]
		private TextMeshProUGUI title;

		private ServiceReference<ILocalizationService> localization;
		private ServiceReference<CampaignService> campaignService;
		
		public override void OnWindowInitialized(Window window)
		{
			base.OnWindowInitialized(window);
			
			backButton.Instance.Button.onClick.AddListener(OnBackButton);
		}

		private void OnBackButton()
		{
			Close();
		}

		protected override void OnStartButtonClick()
		{
			gameService.Reference.StartSingleplayer();
		}
		
		public override void OnWindowFocus()
		{ 
			// The localization key is "campaign-" followed by the stage id.
			title.text = localization.Reference.GetString("campaign-" + campaignService.Reference.SelectedStage.Id);
			
			if (campaignService.Reference.SelectedStage.OverrideDeck)
			{
				// An overriding stage needs no deck choice, so start is enabled here and
				// base.OnWindowFocus is skipped.
				SetStartButton(true);
				deckSelect.SetActive(false);
				deckNotAvailable.SetActive(true);
			}
			else
			{
				deckSelect.SetActive(true);
				deckNotAvailable.SetActive(false);
				base.OnWindowFocus();
			}
		}
		
		public void OnBackButtonPressed()
		{
			backButton.Instance.Button.onClick.Invoke();
		}
	}
}
