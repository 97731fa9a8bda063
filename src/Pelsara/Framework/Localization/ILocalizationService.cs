using System;
using System.Globalization;

namespace Pelsara.Framework.Localization
{
	public interface ILocalizationService
	{
		event Action<ILocalizationService> OnLanguageChangeEvent;

		/// <summary>
		/// The text of the key in the current language, formatted with the parameters if there are any.
		/// </summary>
		string GetString(string key, params string[] parameters);

		/// <summary>
		/// Formats a number the way the current language writes numbers.
		/// </summary>
		string LocalizeNumber(int number);

		string GetLanguage();

		CultureInfo GetCultureInfo();
	}
}
