/*
 * Lets a result expose the hero it concerns as Hero.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    public interface IHeroResult
    {
        Hero Hero { get; }
    }
}
