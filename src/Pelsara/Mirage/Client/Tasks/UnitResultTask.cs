/*
 * Base class for tasks bound to a unit. It caches the unit's visuals after the base initialization
 * and adds a filter for results that name a unit.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;

namespace Pelsara.Mirage.Client.Tasks
{
    public class UnitResultTask : TileObjectResultTask
    {
        protected ServiceReference<VisualsManager> visualsManager;
        protected UnitVisuals unitVisuals;

        protected Board.Unit unit
        {
            get { return (Board.Unit) tileObject; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // This relies on the base call above, which ran after tileObject was assigned by
            // Initialize.
            unitVisuals = visualsManager.Reference.GetUnitVisuals(unit);
        }

        protected bool IsResultForMe(IUnitResult gameResult)
        {
            // Matches by reference against the tile object cast to a unit.
            return gameResult.Unit == unit;
        }
    }
}
