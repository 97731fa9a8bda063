/*
 * Builds a language's texts from a named file or a loaded text asset.
 */
using UnityEngine;

namespace Pelsara.Framework.Localization
{
	public interface ILanguageDataFactory
	{
		LanguageData LoadLanguageData(string file);

		LanguageData LoadLanguageData(TextAsset asset);
	}
}
