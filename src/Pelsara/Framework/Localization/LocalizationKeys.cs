namespace Pelsara.Framework.Localization
{
	/// <summary>
	/// Localization keys that code refers to by name.
	/// </summary>
	public static class LocalizationKeys
	{
		/// <summary>
		/// The value is the key used in the language files, matched without regard to case.
		/// </summary>
		public const string generic_accept = "generic_accept";
	}
}
