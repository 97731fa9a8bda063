using System.Collections.Generic;
using Pelsara.Framework.Helpers.CommaSeperatedValues;
using UnityEngine;

namespace Pelsara.Framework.Localization
{
	/// <summary>
	/// Reads languages from csv text assets in a Resources folder: a header row whose second cell is the language name,
	/// then one row of key and text per string.
	/// </summary>
	public class LanguageDataFactory : ILanguageDataFactory
	{
		private readonly string path;

		public LanguageDataFactory(string path)
		{
			this.path = path;
		}

		public LanguageData LoadLanguageData(string file)
		{
			// path is a Resources prefix. For example, "Localization/" with "english" loads
			// Localization/english.
			return LoadLanguageData(Resources.Load<TextAsset>(path + file));
		}

		public LanguageData LoadLanguageData(TextAsset asset)
		{
			if (asset == null)
			{
				return null;
			}

			List<List<string>> rows = CsvUtility.Read(asset.text);
			// Needs a header with a name plus at least one more row; otherwise null.
			if (rows.Count < 2 || rows[0].Count < 2)
			{
				return null;
			}

			Dictionary<string, string> mapping = new Dictionary<string, string>();
			for (int i = 1; i < rows.Count; i++)
			{
				// Rows with fewer than two cells are skipped. For a repeated key, the last text
				// wins.
				if (rows[i].Count >= 2)
				{
					mapping[rows[i][0].ToUpper()] = rows[i][1];
				}
			}

			LanguageData data = new LanguageData(rows[0][1]);
			data.SetMapping(mapping);
			return data;
		}
	}
}
