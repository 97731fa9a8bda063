/*
 * List helpers that share one System.Random: an in-place shuffle, a random element pick and an
 * index range check.
 */
using System;
using System.Collections.Generic;

namespace System.Collections.Generic
{
  public static class ListExtensions
  {
    private static System.Random rng = new System.Random();

    // Fisher-Yates
    public static void Shuffle<T>(this IList<T> list)
    {
      int n = list.Count;
      while (n > 1)
      {
        n--;
        // k is drawn from 0 to n inclusive, so an element may stay where it is. With 3 items, n
        // takes the values 2 and then 1, which makes two swaps.
        int k = rng.Next(n + 1);
        T value = list[k];
        list[k] = list[n];
        list[n] = value;
      }
    }

    public static T Random<T>(this IList<T> list)
    {
      // An empty list throws, because Next(0) returns 0 and index 0 is out of range.
      return list[rng.Next(list.Count)];
    }

    public static bool IsIndexInRange<T>(this IList<T> list, int index)
    {
      return index >= 0 && index < list.Count;
    }
  }
}
