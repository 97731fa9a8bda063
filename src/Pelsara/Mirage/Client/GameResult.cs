/*
 * Empty base type for the results that GameResultQueue plays and dispatches.
 */
namespace Pelsara.Mirage.Client
{
	public abstract class GameResult
	{
	}
}
