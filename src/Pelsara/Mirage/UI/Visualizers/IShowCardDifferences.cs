/*
 * Lets a visualizer compare its card with another and show the differences.
 */
namespace Pelsara.Mirage.UI.Visualizers
{
	public interface IShowCardDifferences
	{
		void ShowDifferencesBetween(IVisualizableAsCard other);
	}
}
