/*
 * Callback type that receives one result of a concrete GameResult type.
 */
namespace Pelsara.Mirage.Client
{
	public delegate void InstantResultHandler<T>(T gameResult) where T : GameResult;
}
