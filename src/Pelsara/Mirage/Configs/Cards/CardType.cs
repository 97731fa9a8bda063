/*
 * Kinds of card: unit, spell, building or hero.
 */
namespace Pelsara.Mirage.Configs.Cards
{
    public enum CardType
    {
        Unit,
        Spell,
        Building,
        Hero
    }
}
