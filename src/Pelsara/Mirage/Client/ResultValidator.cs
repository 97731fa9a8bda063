/*
 * Predicate deciding whether one GameResult of a given type reaches its handler.
 */
namespace Pelsara.Mirage.Client
{
	public delegate bool ResultValidator<T>(T gameResult) where T : GameResult;
}
