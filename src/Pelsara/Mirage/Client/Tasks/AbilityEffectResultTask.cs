using Pelsara.Framework.Enums;

namespace Pelsara.Mirage.Client.Tasks
{
    /// <summary>
    /// An item of the <see cref="AbilityEffectData"/> registry: shows one kind of card ability effect.
    /// A result names its item by the item's name.
    /// </summary>
    public abstract class AbilityEffectResultTask : EnumItem
    {
        public static AbilityEffectResultTask ToadHeroAbiltiyEffectListener
        {
            // Looked up by this exact name string, so it must match the registered item name
            // letter for letter.
            get { return Enum<AbilityEffectResultTask>.GetEnumItemByName("ToadHeroAbiltiyEffectListener"); }
        }
    }
}
