namespace Pelsara.Framework.Localization.UI
{
	/// <summary>
	/// Gives the current value of one parameter of a <see cref="LocalizationKey"/>.
	/// </summary>
	public delegate string LocalizationParameterDelegate();
}
