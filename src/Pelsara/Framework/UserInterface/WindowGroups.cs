/*
 * Asset type listing WindowGroup items, creatable from the GUI/WindowGroups menu.
 */
using Pelsara.Framework.Enums;
using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    [CreateAssetMenu(menuName = "GUI/WindowGroups", fileName = "WindowGroups")]
    public class WindowGroups : Enum<WindowGroup>
    {
    }
}
