/*
 * Loads the default language on Awake through a factory that reads the Resources folder
 * Localization/. Switching languages replaces the texts, looks up a neutral culture whose English
 * name matches the language name, and raises OnLanguageChangeEvent. Lookups fall back to the key
 * itself.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Pelsara.Framework.Localization
{
	/// <summary>
	/// Holds the texts of the current language, read by its <see cref="ILanguageDataFactory"/>.
	/// </summary>
	public class LocalizationService : MonoBehaviour, ILocalizationService
	{
		[SerializeField]
		protected string defaultLanguage = "english";

		protected ILanguageDataFactory dataFactory;

		private LanguageData currentLanguage;
		private CultureInfo cultureInfo;

		public event Action<ILocalizationService> OnLanguageChangeEvent;

		protected virtual void Awake()
		{
			// A subclass that overrides Awake must set dataFactory before SetLanguage runs, or the
			// call hits a null field.
			dataFactory = new LanguageDataFactory("Localization/");
			InitializeService();
		}

		protected virtual void InitializeService(bool setDefaultLanguage = true)
		{
			if (setDefaultLanguage)
			{
				SetLanguage(defaultLanguage);
			}
		}

		public virtual void SetLanguage(string language)
		{
			// If the factory returns null, as LanguageDataFactory does for a missing asset, no
			// language is current, yet the event still fires.
			SetLanguage(dataFactory.LoadLanguageData(language));
		}

		protected void SetLanguage(LanguageData language)
		{
			currentLanguage = language;
			cultureInfo = language == null ? null : FindCulture(language.Name);
			if (OnLanguageChangeEvent != null)
			{
				OnLanguageChangeEvent(this);
			}
		}

		protected bool IsCurrentLanguageValid()
		{
			return currentLanguage != null;
		}

		public string GetLanguage()
		{
			// With no loaded language, this reports the default name even though its texts are
			// absent.
			return currentLanguage == null ? defaultLanguage : currentLanguage.Name;
		}

		/// <summary>
		/// Returns the key itself when the current language has no text for it.
		/// </summary>
		public string GetString(string key, params string[] parameters)
		{
			string text = currentLanguage == null ? null : currentLanguage.GetString(key);
			if (text == null)
			{
				return key;
			}
			if (parameters != null && parameters.Length > 0)
			{
				// E.g. text "{0} of {1}" with "3" and "5" gives "3 of 5".
				text = string.Format(text, parameters);
			}
			return text;
		}

		public virtual string LocalizeNumber(int number)
		{
			return number.ToString();
		}

		public CultureInfo GetCultureInfo()
		{
			return cultureInfo;
		}

		private static CultureInfo FindCulture(string languageName)
		{
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
			{
				// Matches e.g. "english" to the neutral English culture; no match leaves
				// cultureInfo null.
				if (string.Equals(culture.EnglishName, languageName, StringComparison.OrdinalIgnoreCase))
				{
					return culture;
				}
			}
			return null;
		}
	}
}
