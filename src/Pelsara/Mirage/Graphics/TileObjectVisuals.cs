/*
 * Base visualizer for board objects that turns Unity pointer-down events into a virtual
 * HandlePointerDown hook. The default hook does nothing, and subclasses such as UnitVisuals
 * override it to react to taps.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Client.Results;
using Pelsara.Framework.Routines;

namespace Pelsara.Mirage.Graphics
{
    public class TileObjectVisuals<T> : DataVisualizer<T>, IPointerDownHandler where T : TileObject<T>
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            HandlePointerDown(eventData);
        }
        protected virtual void HandlePointerDown(PointerEventData eventData)
        {
        }
    }
}
