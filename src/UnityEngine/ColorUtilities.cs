/*
 * Maps a string to a color by seeding Random with the string's hash code, so equal strings give
 * the same color within one process.
 */
using UnityEngine;

namespace UnityEngine
{
  public struct ColorUtilities
  {
    public static Color From(string text)
    {
      var rnd = new System.Random(text.GetHashCode());
      return new Color((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble());
    }
  }
}
