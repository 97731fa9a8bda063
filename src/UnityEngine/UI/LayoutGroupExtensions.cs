/*
 * Fills a LayoutGroup with one visualizer per data item and keeps track of them so they can be
 * redrawn or torn down later. Populate spawns copies of the prefab, either from SimplePool or with
 * Instantiate, and parents them under the group. It then records them in a static map keyed by
 * group, initializes each one with its item and displays it. Refresh and both Clear overloads look
 * the group up in that map. Clear resets each visualizer, then destroys or despawns it, and
 * removes the entry. A group stays in the map until it is cleared, and it must be populated before
 * it can be refreshed or cleared.
 */
using System.Collections.Generic;
using Pelsara.Mirage.UI;
using UnityEngine;

using Pelsara.Pooling;

namespace UnityEngine.UI
{
  public static class LayoutGroupExtensions
  {
    /// <summary>
    /// Uses the non-generic base class so that one dictionary can hold caches for any TData and
    /// TVisualizer pair.
    /// </summary>
    private static Dictionary<LayoutGroup, CachedVisualizers> visualizersPerLayoutGroup = new Dictionary<LayoutGroup, CachedVisualizers>();

    public static List<TVisualizer> Populate<TData, TVisualizer>(this LayoutGroup layoutGroup, List<TData> items, GameObject prefab, System.Action<TVisualizer> onCreatedCallback = null, bool usePooling = true)
      where TVisualizer : IDataVisualizer<TData>
    {
      if(prefab == null)
      {
        Debug.LogWarning("No prefab found!");
        return new List<TVisualizer>();
      }

      // The prefab is checked before anything is spawned, so a prefab without the component logs
      // an error and returns an empty list without creating objects.
      if(prefab.GetComponent<TVisualizer>() == null)
      {
        Debug.LogErrorFormat("Missing IDataVisualizer<{0}> on supplied prefab!", typeof(TData).Name);
        return new List<TVisualizer>();
      }

      // Repopulating a group first clears its previous visualizers, which returns them to the pool
      // or destroys them.
      if(visualizersPerLayoutGroup.ContainsKey(layoutGroup))
      {
        Clear(layoutGroup);
      }

      List<TVisualizer> visualizers = new List<TVisualizer>();
      for(int i = 0; i < items.Count; i++)
      {
        GameObject instance;
        if(usePooling)
        {
          instance = SimplePool.Spawn(prefab);
        }
        else
        {
          instance = GameObject.Instantiate(prefab);
        }

        // Passing false keeps the instance's local position, rotation and scale instead of its
        // world-space placement.
        instance.transform.SetParent(layoutGroup.transform, false);

        // Each visualizer receives the callback before any Initialize call. Initialize and Display
        // run only after the whole list has been cached.
        TVisualizer visualizer = instance.GetComponent<TVisualizer>();
        if(onCreatedCallback != null)
        {
          onCreatedCallback(visualizer);
        }        

        visualizers.Add(visualizer);
      }

      CachedVisualizers<TData, TVisualizer> cachedVisualizers = null;
      cachedVisualizers = new CachedVisualizers<TData, TVisualizer>(items, visualizers, usePooling);
      // Registered before Initialize and Refresh run, so the group is already in the map while its
      // visualizers initialize and display.
      visualizersPerLayoutGroup[layoutGroup] = cachedVisualizers;

      cachedVisualizers.Initialize();
      cachedVisualizers.Refresh();

      // Returns the same list object the cache holds, so changes the caller makes affect later
      // Refresh and Clear calls.
      return cachedVisualizers.GetVisualizers();
    }
    
    public static void Refresh(this LayoutGroup layoutGroup)
    {
      CachedVisualizers visualizers = null;
      if (!visualizersPerLayoutGroup.TryGetValue(layoutGroup, out visualizers))
      {
        // An unknown group only logs an error; nothing is refreshed.
        Debug.LogErrorFormat("LayoutGroup {0} is not known. Please populate it first!", layoutGroup);
        return;
      }

      visualizers.Refresh();
    }

    public static void Clear(this LayoutGroup layoutGroup)
    {
      CachedVisualizers visualizers = null;
      if (!visualizersPerLayoutGroup.TryGetValue(layoutGroup, out visualizers))
      {
        Debug.LogErrorFormat("LayoutGroup {0} is not known. Nothing to clear!", layoutGroup);
        return;
      }

      visualizers.Clear();
      visualizersPerLayoutGroup.Remove(layoutGroup);
    }

    public static void Clear<TData, TVisualizer>(this LayoutGroup layoutGroup, System.Action<TVisualizer> onResetCallback = null)
      where TVisualizer : IDataVisualizer<TData>
    {
      if(!visualizersPerLayoutGroup.ContainsKey(layoutGroup))
      {
        Debug.LogErrorFormat("LayoutGroup {0} is not known. Nothing to clear!", layoutGroup);
        return;
      }

      // TData and TVisualizer must match the type arguments used in Populate; otherwise the cast
      // gives null.
      var visualizers = visualizersPerLayoutGroup[layoutGroup] as CachedVisualizers<TData, TVisualizer>;
      visualizers.Clear(onResetCallback);

      visualizersPerLayoutGroup.Remove(layoutGroup);
    }

    private abstract class CachedVisualizers
    {
      public abstract void Initialize();
      public abstract void Refresh();
      public abstract void Clear();
    }

    private class CachedVisualizers<TData, TVisualizer> : CachedVisualizers where TVisualizer : IDataVisualizer<TData>
    {
      /// <summary>
      /// Holds the caller's item list by reference. Initialize pairs items[i] with visualizers[i],
      /// so the list must still contain at least as many items as there are visualizers.
      /// </summary>
      private List<TData> items;
      private List<TVisualizer> visualizers;
      private bool usePooling;

      public CachedVisualizers(List<TData> items, List<TVisualizer> visualizers, bool usePooling)
      {
        this.items = items;
        this.visualizers = visualizers;
        this.usePooling = usePooling;
      }

      public List<TVisualizer> GetVisualizers()
      {
        return visualizers;
      }

      public override void Initialize()
      {
        for(int i = 0; i < visualizers.Count; i++)
        {
          visualizers[i].Initialize(items[i]);
        }
      }

      public override void Refresh()
      {
        for (int i = 0; i < visualizers.Count; i++)
        {
          visualizers[i].Display();
        }
      }

      public override void Clear()
      {
        Clear(null);
      }

      public void Clear(System.Action<TVisualizer> onResetCallback = null)
      {
        for (int i = 0; i < visualizers.Count; i++)
        {
          // Reset runs before the reset callback and before the object is destroyed or despawned.
          visualizers[i].Reset();

          if(onResetCallback != null)
          {
            onResetCallback(visualizers[i]);
          }

          if(!usePooling)
          {
            // Unity defers Destroy to the end of the frame, so the object still exists for the
            // rest of this loop.
            GameObject.Destroy((visualizers[i] as MonoBehaviour).gameObject);
            continue;
          }

          PoolMember poolMember = (visualizers[i] as MonoBehaviour).GetComponent<PoolMember>();
          // A pooled instance without a PoolMember is neither despawned nor destroyed; it stays
          // under the group.
          if(poolMember == null)
          {
            continue;
          }

          poolMember.Despawn();
        }
      }
    }
  }
}
