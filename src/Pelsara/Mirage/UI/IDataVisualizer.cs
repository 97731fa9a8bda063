/*
 * Lifecycle contract for visualizers: create, display, reset and release.
 */
namespace Pelsara.Mirage.UI
{
	public interface IDataVisualizer
	{
		void Create();
		void Display();
		void Reset();
		void Release();
	}
}
