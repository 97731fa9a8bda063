/*
 * Music service contract with parameterless Initialize and PauseMusic methods.
 */
namespace Pelsara.Mirage.Audio
{
	public interface IMusicService
	{
		void Initialize();

		void PauseMusic();
	}
}
