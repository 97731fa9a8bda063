/*
 * Lets a result expose the unit it concerns as Unit.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    public interface IUnitResult
    {
        Unit Unit { get; }
    }
}
