/*
 * Card rarity tiers, declared from Common to Legendary.
 */
namespace Pelsara.Mirage.Configs.Cards
{
    public enum Rarity
    {
        Common,
        Rare,
        Epic,
        Legendary
    }
}
