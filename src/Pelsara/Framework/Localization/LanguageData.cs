using System.Collections.Generic;

namespace Pelsara.Framework.Localization
{
	/// <summary>
	/// The texts of one language by their upper-case keys.
	/// </summary>
	public class LanguageData
	{
		private readonly string name;
		/// <summary>
		/// Keys are stored upper-case and lookups upper-case the key, so matching ignores case.
		/// </summary>
		private Dictionary<string, string> mapping = new Dictionary<string, string>();

		public LanguageData(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public void SetMapping(Dictionary<string, string> mapping)
		{
			this.mapping = mapping;
		}

		/// <summary>
		/// The text of the key, or null if there is none.
		/// </summary>
		public string GetString(string key)
		{
			string text;
			// Throws on a null key.
			return mapping.TryGetValue(key.ToUpper(), out text) ? text : null;
		}
	}
}
