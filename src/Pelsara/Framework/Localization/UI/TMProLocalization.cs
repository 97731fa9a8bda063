/*
 * Puts localized text into the TextMeshProUGUI on the same GameObject. The text comes either from
 * a LocalizationKey assigned through Key or from the serialized key string; it is optionally
 * upper-cased and then formatted with strings pulled from a parameter handler. Start subscribes
 * LocalizeText to the service's language-change event, and OnDestroy unsubscribes it.
 * SetUpdateContinuously can also re-run LocalizeText every frame through a Routine.
 */
using System;
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using TMPro;
using UnityEngine;

namespace Pelsara.Framework.Localization.UI
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class TMProLocalization : MonoBehaviour
	{
		/// <summary>
		/// Returns the strings put into the {0}, {1} placeholders. It is called again on every
		/// localization pass, so it can return fresh values each time.
		/// </summary>
		public delegate string[] GetParameters();
		[SerializeField]
		private string key;

		[SerializeField]
		private bool upperCase = false;

		[SerializeField]
		private bool updateInEditor = true;

		[SerializeField]
		private bool useLanguageAlignment = false;

		private bool didInitialTextUpdate = false;

		private TextMeshProUGUI text;

		/// <summary>
		/// Caches GetComponent on first use, so calls from the Key setter or SetParametersHandler
		/// before Start still find the component.
		/// </summary>
		private TextMeshProUGUI Text
		{
			get
			{
				if (text == null)
				{
					text = GetComponent<TextMeshProUGUI>();
				}
				return text;
			}
		}

		private string[] parameters;

		private LocalizationKey? extendedLocalizationKey;
		/// <summary>
		/// The getter never returns null: with no key assigned, it wraps the serialized key with no
		/// parameter delegates. Setting it re-localizes at once when the service reference is
		/// non-null.
		/// </summary>
		public LocalizationKey Key
		{
			get
			{
				return extendedLocalizationKey ?? new LocalizationKey(key, new LocalizationParameterDelegate[] { });
			}
			set
			{
				extendedLocalizationKey = value;
				if (localizationService.Reference != null)
				{
					LocalizeText(localizationService.Reference);
				}
			}
		}

		private bool updatingContinuously;

		private Routine updateContinuouslyRoutine;

		private GetParameters getParametersHandler;
		private ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();

		/// <summary>
		/// Calling with the current state does nothing, so a second routine is never started and
		/// Stop is never called when none is running.
		/// </summary>
		public void SetUpdateContinuously(bool updateContinuously)
		{
			if (updatingContinuously == updateContinuously)
			{
				return;
			}

			if (updateContinuously)
			{
				updateContinuouslyRoutine = Routine.Start(UpdateContinuouslyRoutine());
			}
			else
			{
				updateContinuouslyRoutine.Stop();
			}
			updatingContinuously = updateContinuously;
		}

		private void Start()
		{
		    localizationService.Reference.OnLanguageChangeEvent += LocalizeText;
			if (!didInitialTextUpdate)
			{
			    LocalizeText(localizationService.Reference);
			}
		}

		private IEnumerator UpdateContinuouslyRoutine()
		{
			while (true)
			{
				LocalizeText(localizationService.Reference);
				yield return null;
			}
		}
		private void LocalizeText(ILocalizationService localizationService)
		{

			string localizedText = null;

			if (extendedLocalizationKey != null)
			{
				localizedText = extendedLocalizationKey.Value.Localize(localizationService);
			}
			else
			{
				if (!string.IsNullOrEmpty(key))
				{
					localizedText = localizationService.GetString(key);
				}
				localizedText = localizedText ?? string.Empty;
			}

			if (upperCase)
			{
				// Upper-casing happens before formatting, so parameter values keep their own case.
				localizedText = localizedText.ToUpper();
			}

			// With no handler, the parameters from the last handler stay in use. In non-debug
			// builds, a text with a {0} placeholder but no parameters is blanked instead of being
			// shown raw; in debug builds it is shown as is.
			UpdateParameters();
			//If we are not in a debugbuild we don't want to show base texts
			if (!Debug.isDebugBuild && localizedText.Contains("{0}") &&
				(parameters == null || parameters.Length == 0))
			{
				localizedText = string.Empty;
			}
			else if (parameters != null && parameters.Length > 0)
			{
				string localizationBeforeFormating = localizedText;
				try
				{
					// For example, "Level {0}" with ["5"] gives "Level 5". A placeholder beyond
					// the parameter count, such as {1} with one value, throws FormatException, and
					// the unformatted text is kept.
					localizedText = string.Format(localizedText, parameters);
				}
				catch (FormatException)
				{
					localizedText = localizationBeforeFormating;
				}
			}

			UpdateAlignment();
			Text.text = localizedText;
		}

		private void UpdateParameters()
		{
			if (getParametersHandler != null)
			{
				parameters = this.getParametersHandler();
			}
		}

		private void UpdateAlignment()
		{
			if (!useLanguageAlignment)
			{
				return;
			}

			// Only switches to TopRight for right-to-left cultures; for other cultures the current
			// alignment is left untouched.
			if (localizationService.Reference.GetCultureInfo() != null && localizationService.Reference.GetCultureInfo().TextInfo.IsRightToLeft)
			{
				Text.alignment = TextAlignmentOptions.TopRight;
			}
		}

		private void OnDestroy()
		{
			SetUpdateContinuously(false);
			if (localizationService.CachedReference != null)
			{
			    localizationService.CachedReference.OnLanguageChangeEvent -= LocalizeText;
			}
		}

		public void SetParametersHandler(GetParameters parameterDelegate)
		{
			getParametersHandler = parameterDelegate;
			// Re-localizes at once so the new parameters show without waiting for a language
			// change.
			LocalizeText(localizationService.Reference);
		}
	}
}
