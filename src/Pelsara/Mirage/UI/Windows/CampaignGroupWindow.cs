/*
 * Shows the campaign group buttons, animates them in with a reusable DOTween sequence, and hands
 * off to the stage window when one is chosen. OnWindowInitialized caches each button's CanvasGroup
 * and stores the instance in a static field so that the static Show can reach it. OnGameSceneStart
 * then builds the paused entrance sequence and wires the click handlers. Choosing a group, whether
 * by click, by ShowTutorial or by Show, selects it in CampaignService, moves the button under
 * stageParent and opens CampaignStageWindow. OnWindowFocus moves the buttons back and replays the
 * sequence. campaignReferences and campaignButtons are matched by index.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.UI.Widgets.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
	public class CampaignGroupWindow : Window, IOnWindowFocus, IOnWindowInitialized, IOnGameSceneStart, IOnBackButtonPressed
	{
		[SerializeField]
		private TextButtonSubPrefab backButton;

		[SerializeField]
		private string[] campaignReferences;

		[SerializeField]
		private Button[] campaignButtons;

		[SerializeField]
		private RectTransform stageParent;

		[SerializeField]
		private Camera.Background background;
		
		[SerializeField]
		private TextButtonSubPrefab tutorialButton;
		
		private ServiceReference<CampaignService> campaignService;
		private ServiceReference<BackgroundController> backgroundController;

		/// <summary>
		/// Parallel to campaignButtons and filled in OnWindowInitialized, so that method must run
		/// before OnGameSceneStart reads it.
		/// </summary>
		private CanvasGroup[] campaignButtonCanvasGroups;
		
		private Sequence windowOpenSequence;

		/// <summary>
		/// Read by OnWindowFocus to skip the entrance animation; Show sets it true only around its
		/// own Open call.
		/// </summary>
		private bool showStageInstantly;

		/// <summary>
		/// Set when focus first redirects into the tutorial, so the redirect happens at most once
		/// per instance.
		/// </summary>
		private bool hasBeenOpened;
		
		/// <summary>
		/// Assigned in OnWindowInitialized; the static Show dereferences it, so calling Show before
		/// initialization throws a NullReferenceException.
		/// </summary>
		private static CampaignGroupWindow campaignGroupWindow;
		
		
		public void OnWindowInitialized(Window window)
		{
			campaignGroupWindow = (CampaignGroupWindow) window;

			backButton.Instance.Button.onClick.AddListener(OnBackButtonClicked);

			campaignButtonCanvasGroups = new CanvasGroup[campaignButtons.Length];

			for (int i = 0; i < campaignButtons.Length; i++)
			{
				campaignButtonCanvasGroups[i] = campaignButtons[i].GetComponent<CanvasGroup>();
			}

			// OnGameSceneStart reads campaignReferences by button index, so it needs at least as
			// many references as there are buttons.
			if (campaignButtons.Length != campaignReferences.Length)
			{
				Debug.LogWarning("Not all campaignbuttons have a reference ID assigend");
			}
			
			tutorialButton.Instance.Button.onClick.AddListener(ShowTutorial);
		}

		public void OnGameSceneStart()
		{
			windowOpenSequence = DOTween.Sequence();

			// Keeps the sequence alive after it completes, so OnWindowFocus can Restart it on
			// every focus.
			windowOpenSequence.SetAutoKill(false);

			for (int i = 0; i < campaignButtons.Length; i++)
			{
				string group = campaignReferences[i];
				Button button = campaignButtons[i];
				
				// Per-button start time, for example i=0 gives 0.1s, i=1 gives 0.05s and i=2 gives
				// 0s, so later buttons start earlier.
				float delay = 0.1f - 0.05f * i;

				// A per-iteration copy, so each lambda captures its own index instead of the
				// shared loop variable.
				int index = i;

				campaignButtonCanvasGroups[index].alpha = 0.0f;
				
				// Sets alpha to 0 at the button's start time, so each Restart fades from
				// transparent even after an earlier run left it at 1.
				windowOpenSequence.InsertCallback(delay, () => campaignButtonCanvasGroups[index].alpha = 0.0f);

				windowOpenSequence.Insert(delay, campaignButtonCanvasGroups[index]
					       .DOFade(1.0f, 1.0f * 0.5f)
					       .SetEase(Ease.OutQuint));

				// From() makes each button start 2 units below the position it had when the
				// sequence was built and then rise to that position.
				windowOpenSequence.Insert(delay,
					button.transform
					      .DOMove(button.transform.position + Vector3.up * -2f, 1.0f * 0.54f)
					      .SetEase(Ease.OutQuint)
					      .From());


				// group and button are locals of this iteration, so each listener passes its own
				// pair.
				button.onClick.AddListener(() => OnGroupButtonClicked(group, button));
			}

			// Built paused; playback begins only when OnWindowFocus calls Restart.
			windowOpenSequence.Pause();
		}

		private void OnGroupButtonClicked(string group, Button button)
		{
			backButton.gameObject.SetActive(false);
			tutorialButton.gameObject.SetActive(false);
			
			// Complete jumps the entrance tweens to their end, so the chosen button's position and
			// alpha are final before it is moved under stageParent.
			windowOpenSequence.Complete();

			campaignService.Reference.SelectGroup(group);

			// stageParent is put last among the siblings in OnWindowFocus, so reparenting draws
			// the chosen button on top; DOLocalMove then slides it to the parent's origin.
			button.transform.SetParent(stageParent);

			button.transform.DOLocalMove(Vector3.zero, 0.25f).SetEase(Ease.InOutCirc);

			windowService.Reference.Open(WindowID.CampaignStageWindow);

			// Every button is disabled here, with the chosen one fading to full and the rest
			// fading out; OnWindowFocus re-enables them.
			for (int i = 0; i < campaignButtons.Length; i++)
			{
				campaignButtons[i].interactable = false;

				if (campaignButtons[i] != button)
				{
					campaignButtonCanvasGroups[i].DOFade(0f, 0.2f);
				}
				else
				{
					campaignButtonCanvasGroups[i].DOFade(1f, 0.6f);
				}
			}
		}

		public static void Show(int kingdomIndex)
		{
			// OnWindowFocus reads this flag, and it stays true only while this Open call runs.
			campaignGroupWindow.showStageInstantly = true;
			campaignGroupWindow.Open();
			campaignGroupWindow.showStageInstantly = false;
			
			var group = campaignGroupWindow.campaignService.Reference.Groups[kingdomIndex];
			var button = campaignGroupWindow.campaignButtons[kingdomIndex];
			
			// Indexes both campaignReferences and campaignButtons, so kingdomIndex must be valid
			// for both arrays.
			campaignGroupWindow.OnGroupButtonClicked(campaignGroupWindow.campaignReferences[kingdomIndex], button);
		}

		private void OnBackButtonClicked()
		{
			windowService.Reference.Open(WindowID.MainMenuWindow);
		}

		public void OnWindowFocus()
		{
			backButton.gameObject.SetActive(true);
			tutorialButton.gameObject.SetActive(true);
			
			backgroundController.Reference.SetBackground(background);

			// On first focus with the tutorial campaign unfinished, control goes straight into the
			// first group and skips the layout restore and the animation below.
			if (!hasBeenOpened && !campaignService.Reference.TutorialCampaignFinished())
			{
				hasBeenOpened = true;
				ShowTutorial();
				return;
			}

			for (int i = 0; i < campaignButtons.Length; i++)
			{
				// Undoes the reparenting done in OnGroupButtonClicked; moving each button last in
				// array order restores their order, and stageParent is then placed after them all.
				campaignButtons[i].transform.SetParent(transform);
				campaignButtons[i].transform.SetAsLastSibling();
				campaignButtons[i].interactable = true;
			}

			stageParent.SetAsLastSibling();

			if (!showStageInstantly)
			{
				windowOpenSequence.Restart();
			}
		}

		public void ShowTutorial()
		{
			// The first button and the first reference are used as the tutorial group.
			Button tutorialButton = campaignButtons[0];

			OnGroupButtonClicked(campaignReferences[0], tutorialButton);
		}

		public void OnBackButtonPressed()
		{
			// Sends the hardware back button through the same listener as the on-screen back
			// button.
			backButton.Instance.Button.onClick.Invoke();
		}
	}
}
