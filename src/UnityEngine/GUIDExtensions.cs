/*
 * Derives a color from a Guid by summing bytes 0–4, 5–9 and 10–14 for red, green and blue. Each
 * sum is reduced modulo 255 and scaled to the range 0 to 1, and byte 15 is not used.
 */
using System;
using System.Linq;

namespace UnityEngine
{
  public static class GUIDExtensions
  {
    public static Color ToColor(this System.Guid guid)
    {
      var bytes = guid.ToByteArray().Select(value => (int)value);

      int r = bytes.Take(5).Sum() % 255;
      int g = bytes.Skip(5).Take(5).Sum() % 255;
      int b = bytes.Skip(10).Take(5).Sum() % 255;
      return new Color((float)r / 255f, (float)g / 255f, (float)b / 255f);
    }
  }
}
