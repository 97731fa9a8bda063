/*
 * Sub-prefab wrapper binding the StrengthIndicator component type.
 */
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
    public class StrengthIndicatorSubPrefab : SubPrefab<StrengthIndicator> {}
}
