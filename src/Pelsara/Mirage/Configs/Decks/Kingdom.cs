/*
 * Card kingdoms; Neutral is the zero value, and so the default.
 */
namespace Pelsara.Mirage.Configs.Decks
{
    public enum Kingdom
    {
        Neutral,
        Ironclad,
        Swarm,
        Winter,
        Shadowfen
    }
}
