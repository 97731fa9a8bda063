/*
 * Status flags that combine bitwise; None is 0, and Frozen with Poisoned gives 3.
 */
using System;

namespace Pelsara.Mirage.Configs
{
    [Flags]
    public enum StatusEffect
    {
        None = 0,
        Frozen = 1 << 0,
        Poisoned = 1 << 1
    }
}
