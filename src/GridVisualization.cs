/*
 * Draws editor gizmo spheres at every grid cell from -20 to 19 on both axes, using the located
 * IGrid service to turn each cell into a world position, and colors the origin and positive axes
 * so grid orientation shows in the Scene view.
 */
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;

public class GridVisualization : MonoBehaviour
{
    ServiceReference<IGrid> grid = new ServiceReference<IGrid>();

    void OnDrawGizmos()
    {
        // Saved so the shared Gizmos color can be restored after drawing and other gizmo code is
        // unaffected.
        var previousColor = Gizmos.color;
        for(int h = -20; h < 20; h++)
        {
            for(int w = -20; w < 20; w++)
            {
                // The origin is gray, the positive h axis blue and the positive w axis red; cells
                // on the negative axes fall through to cyan like every other cell.
                if (w == 0 && h == 0)
                {
                    Gizmos.color = Color.gray;
                }
                else if (w == 0 && h > 0)
                {
                    Gizmos.color = Color.blue;
                }
                else if (h == 0 && w > 0)
                {
                    Gizmos.color = Color.red;
                }
                else
                {
                    Gizmos.color = Color.cyan;
                }
                var cell = new IntVector2(w, h);
                var centralPos = grid.Reference.CoordinatesToWorldPosition(cell);
                Gizmos.DrawSphere(centralPos, 0.05f);
            }
        }

        Gizmos.color = previousColor;
    }
}
