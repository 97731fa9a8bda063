/*
 * Exposes the cached name-to-value lookups of EnumExtensions for UnitType.
 */
using System;

namespace Pelsara.Mirage.Configs.Units
{
    public class UnitTypeExtensions : EnumExtensions<UnitType>
    {
    }
}
