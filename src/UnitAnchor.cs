/*
 * Decides for each unit count whether an anchor is visible, using a bitmask set in the inspector.
 */
using Pelsara.Framework.Attributes;
using UnityEngine;

public class UnitAnchor : MonoBehaviour
{
    [System.Flags]
    enum UnitCounts
    {
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3,
        Five = 4,
        Six = 5,
        Seven = 6,
        Eight = 7
    }

    [SerializeField, EnumMask(typeof(UnitCounts))] UnitCounts visibleAtUnitCounts;

    public bool IsVisible(int unitHealth)
    {
        unitHealth = Mathf.Clamp(unitHealth, 0, 8);

        // Bit n-1 stands for count n; for example, a count of 3 tests mask & 4.
        bool active = ((int)visibleAtUnitCounts & (1 << (unitHealth - 1))) != 0;

        return active;
    }
}
