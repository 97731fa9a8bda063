/*
 * Result type that carries no data of its own.
 */
namespace Pelsara.Mirage.Client.Results
{
    public class UnknownResult : GameResult
    {
        public UnknownResult()
        {
        }
    }
}
