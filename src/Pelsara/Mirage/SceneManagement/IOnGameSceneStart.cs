/*
 * Callback contract for objects that react when the game scene starts.
 */
namespace Pelsara.Mirage.SceneManagement
{
	public interface IOnGameSceneStart
	{
		void OnGameSceneStart();
	}
}
