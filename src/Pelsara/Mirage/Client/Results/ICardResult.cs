/*
 * Lets a result expose a card and the player who owns it.
 */
using Pelsara.Mirage.Client.Cards;

namespace Pelsara.Mirage.Client.Results
{
    public interface ICardResult
    {
        Card Card { get; }
        Player Owner { get; }
    }
}
