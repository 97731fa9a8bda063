/*
 * Lets a result expose the building it concerns as Building.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    public interface IBuildingResult
    {
        Building Building { get; }
    }
}
