/*
 * Keeps a TMP dropdown of languages in step with the localization service in both directions.
 * OnWindowShow rebuilds the options from GetLanguages, labels each with its "lang-" string and
 * marks the current language. A pick from the dropdown calls SetLanguage, and a language change
 * made elsewhere moves the dropdown. currentLanguage stops the two directions from echoing into
 * each other.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class LocalizationDropdown : MonoBehaviour, IOnWindowShow
	{
		private ServiceReference<StormboundLocalizationService> localization;

		[SerializeField]
		private TMP_Dropdown dropdown;

		[SerializeField]
		private TextMeshProUGUI currentLabel;

		/// <summary>
		/// Cached once in Start for OnLanguageChanged. OnWindowShow reads a fresh list into a local
		/// variable instead.
		/// </summary>
		private string[] languages;
		private int currentLanguage;

		public void Start()
		{
			dropdown.onValueChanged.AddListener(OnLanguagePicked);
			localization.Reference.OnLanguageChangeEvent += OnLanguageChanged;
			languages = localization.Reference.GetLanguages();
		}

		public void OnWindowShow()
		{
			dropdown.ClearOptions();

			var languages = localization.Reference.GetLanguages();
			for (int i = 0; i < languages.Length; i++)
			{
				var name = localization.Reference.GetString("lang-" + languages[i]);
				dropdown.options.Add(new TMP_Dropdown.OptionData(name));

				// The current language code is lowercased before it is compared with each listed
				// code.
				if (languages[i] == localization.Reference.GetLanguage().ToLower())
				{
					dropdown.value = i;
					currentLanguage = i;
					dropdown.RefreshShownValue();
				}
			}

			currentLabel.text = localization.Reference.GetString("lang-" + localization.Reference.GetLanguage());
		}

		private void OnLanguageChanged(ILocalizationService localization)
		{
			var currentLanguage = localization.GetLanguage();
			for (int i = 0; i < languages.Length; i++)
			{
				if (languages[i] == currentLanguage)
				{
					// This is set before dropdown.value so the onValueChanged callback sees the
					// index as current and returns without calling SetLanguage again.
					this.currentLanguage = i;
					dropdown.value = i;
					break;
				}
			}
		}

		private void OnLanguagePicked(int language)
		{
			if (language == currentLanguage)
				return;

			currentLanguage = language;

			// Dropdown indices follow GetLanguages order, the same order OnWindowShow used to
			// build the options.
			localization.Reference.SetLanguage(localization.Reference.GetLanguages()[language]);
		}
	}
}
