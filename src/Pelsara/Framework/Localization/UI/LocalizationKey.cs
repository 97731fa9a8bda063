/*
 * Holds a localization key and the delegates that give its parameter values. Each Localize call
 * runs the delegates in order and asks the localization service for the key, formatted with the
 * results.
 */
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Framework.Localization.UI
{
	/// <summary>
	/// A localization key with the parameters its text is formatted with.
	/// </summary>
	public struct LocalizationKey
	{
		private readonly string key;
		private readonly LocalizationParameterDelegate[] parameters;

		public LocalizationKey(string key) : this(key, new LocalizationParameterDelegate[0])
		{
		}

		public LocalizationKey(string key, LocalizationParameterDelegate[] parameters)
		{
			this.key = key;
			this.parameters = parameters;
		}

		public string Localize()
		{
			return Localize(ServiceLocator.Instance.GetService<ILocalizationService>(true));
		}

		public string Localize(ILocalizationService localizationService)
		{
			// A default struct has null parameters, so both a null and an empty array take the
			// plain lookup.
			if (parameters == null || parameters.Length == 0)
			{
				return localizationService.GetString(key);
			}

			string[] values = new string[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				values[i] = parameters[i]();
			}
			return localizationService.GetString(key, values);
		}
	}
}
