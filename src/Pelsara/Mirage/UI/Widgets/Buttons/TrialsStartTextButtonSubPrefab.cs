/*
 * Sub-prefab wrapper for a TextButton with no behavior of its own.
 */
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
    public class TrialsStartTextButtonSubPrefab : SubPrefab<TextButton>
    {
    }
}
