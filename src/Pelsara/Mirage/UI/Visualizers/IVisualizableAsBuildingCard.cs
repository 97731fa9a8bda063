/*
 * Card visualization data for building cards, adding a strength value.
 */
namespace Pelsara.Mirage.UI.Visualizers
{
	public interface IVisualizableAsBuildingCard : IVisualizableAsCard
	{
		int Strength { get; }
	}
}
