/*
 * Runs the options popup, where two toggles mute or unmute the music and sound-effect groups of an
 * audio mixer and save a muted flag for each in DataStorage, and buttons open external pages,
 * credits or achievements, or return to the main menu. Initialization wires every listener and
 * copies the stored flags onto the toggles, and OnDestroy strips those listeners again. Each show
 * reapplies the stored flags to the mixer, fills the version and user ID labels, and slides the
 * panel in from above. Hiding slides the panel out below before the base window finishes hiding.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.BuildAutomation;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.TweakPanel;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.UI.Widgets.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Pelsara.Framework.Audio;
using Pelsara.Mirage.Data;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Pangaea.Client;
using TMPro;
using Pelsara.Mirage.GameActivities;

namespace Pelsara.Mirage.UI.Windows.Options
{

	public class OptionsWindow : Window, IOnWindowShown, IOnWindowInitialized, IOnBackButtonPressed
	{
		/// <summary>
		/// Keys passed to the external window call to choose which page it opens.
		/// </summary>
		private const string EULA_KEY = "terms";
		private const string SUPPORT_KEY = "support";
		private const string FORUMS_KEY = "forums";
		private const string MUSIC_VOLUME_PARAMETER = "MusicVolume";
		private const string SFX_VOLUME_PARAMETER = "SFXVolume";

		[SerializeField]
		private CanvasGroup backgroundCanvasGroup = null;

		[SerializeField]
		private RectTransform popupContentRectTransform = null;

		[SerializeField]
		private Toggle soundsFXToggle = null;

		[SerializeField]
		private Toggle musicToggle = null;

		[SerializeField]
		private Button forumsButton = null;

		[SerializeField]
		private Button supportButton = null;

		[SerializeField]
		private Button eulaButton = null;

		[SerializeField]
		private Button creditsButton = null;

		[SerializeField]
		private Button achievementsButton = null;

		[SerializeField]
		private Button closeButton = null;

		[SerializeField]
		private TextMeshProUGUI clientVersionText = null;

		[SerializeField]
		private TextMeshProUGUI serverVersionText = null;

		[SerializeField]
		private TextMeshProUGUI userIDText = null;

		[SerializeField]
		private BuildServerConfigScriptableObject buildserverConfig = null;

		[SerializeField]
		private AudioMixer audioMixer = null;

		private ServiceReference<MultiplayerService> multiplayerService;
		private ServiceReference<IAudioService> audioManager;
		private ServiceReference<UserDataService> userDataService;
		protected ServiceReference<IPangaeaClient> pangeaService;
		private ServiceReference<GameActivities.MirageGameActivitiesService> gameActivitiesServices;

		private readonly KongregateAPI kongregate = KongregateAPI.GetAPI();


		/// <summary>
		/// Listeners are added before isOn is set, so a stored value that differs from the prefab's
		/// toggle state fires the change handler, which applies the mixer level and writes the same
		/// flag back.
		/// </summary>
		public void OnWindowInitialized(Window window)
		{
			soundsFXToggle.onValueChanged.AddListener(OnSoundFXToggleChanged);
			musicToggle.onValueChanged.AddListener(OnMusicToggleChanged);
			forumsButton.onClick.AddListener(OnClickForums);
			supportButton.onClick.AddListener(OnClickSupport);
			eulaButton.onClick.AddListener(OnClickEula);
			creditsButton.onClick.AddListener(OnClickCredits);
			closeButton.onClick.AddListener(OnClickClose);
			achievementsButton.onClick.AddListener(OnClickAchievements);

			// Storage holds "muted" while the toggle means "on", hence the negation.
			soundsFXToggle.isOn = !DataStorage<OptionsDataKey>.GetData<bool>(OptionsDataKey.SoundFXMuted);
			musicToggle.isOn = !DataStorage<OptionsDataKey>.GetData<bool>(OptionsDataKey.MusicMuted);
		}


		public void OnWindowShown()
		{
			MultiplayerService multiplayerService = ServiceLocator.Instance.GetService<MultiplayerService>();
			serverVersionText.text = multiplayerService.ServerVersion;
			// For example, bundle version 1.2, build number 34 and environment "dev" give
			// "v1.2.34: DEV".
			clientVersionText.text = $"v{buildserverConfig.bundleVersion}.{buildserverConfig.buildNumber}: {pangeaService.Reference.Settings.CurrentEnvironment.ToUpper()}";
			userIDText.text = userDataService.Reference.UserData.UserID;
		}


		private void OnDestroy()
		{
			soundsFXToggle.onValueChanged.RemoveAllListeners();
			musicToggle.onValueChanged.RemoveAllListeners();
			forumsButton.onClick.RemoveAllListeners();
			supportButton.onClick.RemoveAllListeners();
			eulaButton.onClick.RemoveAllListeners();
			creditsButton.onClick.RemoveAllListeners();
			closeButton.onClick.RemoveAllListeners();
			achievementsButton.onClick.RemoveAllListeners();
		}


		private void OnClickClose()
		{
			windowService.Reference.Open(WindowID.MainMenuWindow);
		}


		/// <summary>
		/// Mixer levels are reapplied from storage without touching the toggles. The panel starts
		/// fully transparent and 1800 units up, then fades its background in over 0.3 s and drops
		/// to y 0 over 0.5 s.
		/// </summary>
		protected override void ShowSelf(Action callback)
		{
			UpdateCurrentState();
			backgroundCanvasGroup.alpha = 0;
			popupContentRectTransform.anchoredPosition = new Vector2(0, 1800);
			base.ShowSelf(callback);
			backgroundCanvasGroup.DOFade(1f, 0.3f);
			popupContentRectTransform.DOAnchorPosY(0, 0.5f)
				.SetEase(Ease.OutCirc);
		}


		private void UpdateCurrentState()
		{
			OnSoundFXToggleChanged(!DataStorage<OptionsDataKey>.GetData<bool>(OptionsDataKey.SoundFXMuted));
			OnMusicToggleChanged(!DataStorage<OptionsDataKey>.GetData<bool>(OptionsDataKey.MusicMuted));
		}


		/// <summary>
		/// base.HideSelf, and with it the caller's callback, runs only when the 0.25 s slide to y
		/// -1800 completes; the 0.15 s fade has already ended by then.
		/// </summary>
		protected override void HideSelf(Action callback)
		{
			backgroundCanvasGroup.DOFade(0, 0.15f);
			popupContentRectTransform.DOAnchorPosY(-1800, 0.25f)
				.SetEase(Ease.InCirc)
				.OnComplete(() =>
				{
					base.HideSelf(callback);
				});
		}


		private void OnClickCredits()
		{
			windowService.Reference.Open(WindowID.CreditsWindow);
		}


		private void OnClickEula()
		{
			kongregate.Mobile.OpenKongregateWindow(EULA_KEY);
		}

		
		private void OnClickSupport()
		{
			kongregate.Mobile.OpenKongregateWindow(SUPPORT_KEY);
		}


		private void OnClickForums()
		{
			kongregate.Mobile.OpenKongregateWindow(FORUMS_KEY);
		}


		/// <summary>
		/// 0 dB plays the group at unity level and -80 dB, the mixer's floor, silences it; the
		/// saved muted flag is the inverse of isOn.
		/// </summary>
		private void OnMusicToggleChanged(bool isOn)
		{

			if (isOn)
			{
				audioMixer.SetFloat(MUSIC_VOLUME_PARAMETER, 0);
			}
			else
			{
				audioMixer.SetFloat(MUSIC_VOLUME_PARAMETER, -80);
			}

			DataStorage<OptionsDataKey>.SetData<bool>(OptionsDataKey.MusicMuted, !isOn);
		}


		/// <summary>
		/// Same scheme as the music handler, applied to the sound-effects group.
		/// </summary>
		private void OnSoundFXToggleChanged(bool isOn)
		{

			if (isOn)
			{
				audioMixer.SetFloat(SFX_VOLUME_PARAMETER, 0);
			}
			else
			{
				audioMixer.SetFloat(SFX_VOLUME_PARAMETER, -80);
			}
			
			DataStorage<OptionsDataKey>.SetData<bool>(OptionsDataKey.SoundFXMuted, !isOn);
		}
		
		private void OnClickAchievements()
		{
			gameActivitiesServices.Reference.ShowAchievements();
		}

		/// <summary>
		/// Goes through the close button's listeners so that back and close both open the main
		/// menu.
		/// </summary>
		public void OnBackButtonPressed() {
			closeButton.onClick.Invoke();
		}
	}
}
