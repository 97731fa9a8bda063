/*
 * Card visualization data for unit cards, adding a movement value.
 */
namespace Pelsara.Mirage.UI.Visualizers
{
	public interface IVisualizableAsUnitCard : IVisualizableAsCard
	{
		int Movement { get; }
	}
}
