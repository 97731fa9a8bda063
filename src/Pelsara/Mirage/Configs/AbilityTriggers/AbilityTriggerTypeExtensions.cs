/*
 * Binds EnumExtensions to AbilityTriggerType, adding no members of its own.
 */
namespace Pelsara.Mirage.Configs.AbilityTriggers
{
    using System;
    using Board;

    public class AbilityTriggerTypeExtensions : EnumExtensions<AbilityTriggerType>
    {
    }
}
