/*
 * Exposes a read-only flag telling whether the item is new.
 */
namespace Pelsara.Mirage.UI.CardVisualization
{
	public interface IIsNew
	{
		bool IsNew { get; }
	}
}
