/*
 * Invisible UI graphic that builds an empty mesh yet reports every raycast as a hit, serving as a
 * pointer target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class UICollider : Graphic
    {
        public override bool Raycast(Vector2 sp, UnityEngine.Camera eventCamera)
        {
            return true;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
