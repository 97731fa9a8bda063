/*
 * Converts world positions to canvas-local UI positions and finds a RectTransform's bounding
 * rectangle in screen space. Both ConvertToUIPosition overloads project a point through the camera
 * into viewport space (0 to 1) and scale it by the canvas sizeDelta. They then shift it by half
 * that size, which puts the origin at the canvas centre. One overload takes a Transform's position
 * and the other takes a raw point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEngine.UI
{
  public static class CanvasExtension
  {
    public static Vector2 ConvertToUIPosition(this Transform targetTransform, RectTransform canvasRectTransform, Camera camera)
    {
      Vector3 viewPortPosition = camera.WorldToViewportPoint(targetTransform.position);
      // Calculate X
      float x = (viewPortPosition.x * canvasRectTransform.sizeDelta.x) - (canvasRectTransform.sizeDelta.x * 0.5f);
      // Calculate Y
      float y = (viewPortPosition.y * canvasRectTransform.sizeDelta.y) - (canvasRectTransform.sizeDelta.y * 0.5f);

      // Worked example: viewport (0.75, 0.5) on an 800 by 600 canvas gives (0.75*800-400,
      // 0.5*600-300) = (200, 0).
      Vector2 retVal = new Vector2(x, y);
      return retVal;
    }

    public static Vector2 ConvertToUIPosition(this RectTransform canvasRectTransform, Camera camera, Vector3 position)
    {
      Vector3 viewPortPosition = camera.WorldToViewportPoint(position);
      // Calculate X
      float x = (viewPortPosition.x * canvasRectTransform.sizeDelta.x) - (canvasRectTransform.sizeDelta.x * 0.5f);
      // Calculate Y
      float y = (viewPortPosition.y * canvasRectTransform.sizeDelta.y) - (canvasRectTransform.sizeDelta.y * 0.5f);

      Vector2 retVal = new Vector2(x, y);
      return retVal;
    }

    public static Rect GetBounds(this RectTransform rectTransform)
    {
      // GetWorldCorners fills four entries in the order bottom-left, top-left, top-right,
      // bottom-right.
      Vector3[] corners = new Vector3[4];
      rectTransform.GetWorldCorners(corners);

      float minX = float.PositiveInfinity,
              maxX = float.NegativeInfinity,
              minY = float.PositiveInfinity,
              maxY = float.NegativeInfinity;

      for (int i = 0; i < 4; i++)
      {
        // With a null camera, world points map straight to screen pixels, which matches a Screen
        // Space Overlay canvas.
        Vector3 corner = RectTransformUtility.WorldToScreenPoint(null, corners[i]);
        if (corner.x < minX)
        {
          minX = corner.x;
        }
        if (corner.x > maxX)
        {
          maxX = corner.x;
        }
        if (corner.y < minY)
        {
          minY = corner.y;
        }
        if (corner.y > maxY)
        {
          maxY = corner.y;
        }

        corners[i] = corner;
      }

      // The rectangle is axis-aligned in screen pixels, so a rotated element yields the box that
      // encloses it.
      Rect result = new Rect(minX, minY, maxX - minX, maxY - minY);
      return result;
    }
  }
}
