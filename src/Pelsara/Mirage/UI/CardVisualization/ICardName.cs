/*
 * Marker interface: a card name is a localization key with nothing added.
 */
namespace Pelsara.Mirage.UI.CardVisualization
{
	public interface ICardName : ILocalizationKey
	{
	}
}
