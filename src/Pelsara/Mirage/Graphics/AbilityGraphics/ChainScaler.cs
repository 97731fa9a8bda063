/*
 * Turns an object horizontally toward an end point and stretches its local Z scale to the distance
 * between the two points, keeping X and Y scale.
 */
namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    using UnityEngine;

    public class ChainScaler : MonoBehaviour
    {
        public void SetStartAndEndPoint(Vector3 startPoint, Vector3 endPoint)
        {
            var originalScale = transform.localScale;

            // Because the look target sits at startPoint's height, the rotation stays horizontal
            // and is measured from the object's own position. The stretch still uses the full 3D
            // distance: from (0,0,0) to (3,4,0), the object faces along X and gets a Z scale of 5.
            transform.LookAt(new Vector3(endPoint.x, startPoint.y, endPoint.z));
            var distance = Vector3.Distance(startPoint, endPoint);
            
            transform.localScale = new Vector3(originalScale.x, originalScale.y, distance);
        }
    }
}
