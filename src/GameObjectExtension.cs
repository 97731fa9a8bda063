/*
 * Sets a GameObject's layer. When recursive is true, it also applies the same layer depth-first to
 * every descendant through the transform's children.
 */
using UnityEngine;

public static class GameObjectExtension
{
  public static void SetLayer(this GameObject obj, int layer, bool recursive)
  {
    obj.layer = layer;
    if(!recursive)
    {
      return;
    }

    foreach(Transform child in obj.transform)
    {
      child.gameObject.SetLayer(layer, recursive);
    }
  }
}
