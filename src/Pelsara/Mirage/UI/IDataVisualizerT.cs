/*
 * Adds a typed Initialize step to the base visualizer lifecycle.
 */
namespace Pelsara.Mirage.UI
{
	public interface IDataVisualizer<T> : IDataVisualizer
	{
		void Initialize(T item);
	}
}
