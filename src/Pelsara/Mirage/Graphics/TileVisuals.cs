/*
 * Visualizer bound to a Tile whose OnDisplay is empty, so displaying a tile changes nothing.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using Pelsara.Mirage.Client;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Mirage.Graphics
{
    public class TileVisuals : DataVisualizer<Tile>
    {
        protected override void OnDisplay()
        {
            
        }
    }
}
