using System;
using System.Collections.Generic;

namespace System.Linq
{
  public static class LinqExtensions
  {
    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
    {
      // A null comparer falls back to Comparer<TKey>.Default below.
      return MinBy(source, selector, null);
    }

    /// <summary>
    /// Returns the minimal element of the given sequence, based on
    /// the given projection.
    /// </summary>
    /// <remarks>
    /// If more than one element has the minimal projected value, the first
    /// one encountered will be returned.
    /// </remarks>
    /// <typeparam name="TSource">Type of the source sequence</typeparam>
    /// <typeparam name="TKey">Type of the projected element</typeparam>
    /// <param name="source">Source sequence</param>
    /// <param name="selector">Selector to use to pick the results to compare</param>
    /// <param name="comparer">Comparer to use to compare projected values</param>
    /// <exception cref="ArgumentNullException"><paramref name="source"/> or 
    /// <paramref name="selector"/> is null</exception>
    /// <exception cref="InvalidOperationException"><paramref name="source"/> is empty</exception>
    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source,
      Func<TSource, TKey> selector, IComparer<TKey> comparer)
    {
      if (source == null) throw new ArgumentNullException("source");
      if (selector == null) throw new ArgumentNullException("selector");
      comparer = comparer ?? Comparer<TKey>.Default;

      // The source is enumerated only once, so one-shot sequences work.
      using (var sourceIterator = source.GetEnumerator())
      {
        if (!sourceIterator.MoveNext())
        {
          throw new InvalidOperationException("Sequence contains no elements");
        }
        // The first element seeds the minimum, and each key is computed once only.
        var min = sourceIterator.Current;
        var minKey = selector(min);
        while (sourceIterator.MoveNext())
        {
          var candidate = sourceIterator.Current;
          var candidateProjected = selector(candidate);
          // Strict less-than keeps the earliest of equal keys, e.g. keys 3, 1, 1 return the second
          // element.
          if (comparer.Compare(candidateProjected, minKey) < 0)
          {
            min = candidate;
            minKey = candidateProjected;
          }
        }
        return min;
      }
    }
  }
}
