/*
 * Lets a result expose the one player it concerns.
 */
namespace Pelsara.Mirage.Client.Results
{
    public interface IPlayerResult
    {
        Player Player { get; }
    }
}
