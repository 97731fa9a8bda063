/*
 * Exposes the key an item's text is localized under.
 */
namespace Pelsara.Mirage.UI.CardVisualization
{
	public interface ILocalizationKey
	{
		string LocalizationKey { get; }
	}
}
