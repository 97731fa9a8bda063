/*
 * Shorthand for the two-type-argument Populate that fixes the visualizer type to IDataVisualizer
 * of the item type.
 */
using System.Collections.Generic;
using Pelsara.Mirage.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.UI.Core
{
  public static class LayoutGroupExtensions
  {
    public static List<IDataVisualizer<TData>> Populate<TData>(this LayoutGroup layoutGroup, List<TData> items, GameObject prefab)
    {
      return layoutGroup.Populate<TData, IDataVisualizer<TData>>(items, prefab);
    }
  }
}
