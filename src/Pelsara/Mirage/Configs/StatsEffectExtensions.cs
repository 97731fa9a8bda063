/*
 * Exposes the cached name-to-value lookups of EnumExtensions for StatusEffect.
 */
using System;
using Pelsara.Mirage.Configs.Units;

namespace Pelsara.Mirage.Configs
{
    public class StatsEffectExtensions : EnumExtensions<StatusEffect>
    {
    }
}
