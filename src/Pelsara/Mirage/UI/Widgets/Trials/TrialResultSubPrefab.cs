/*
 * Sub-prefab wrapper that instantiates a TrialResult with no extra behaviour.
 */
using Pelsara.Framework.SubPrefab;

namespace Pelsara.Mirage.UI.Widgets.Trials
{
    public class TrialResultSubPrefab : SubPrefab<TrialResult>
    {

    }
}
