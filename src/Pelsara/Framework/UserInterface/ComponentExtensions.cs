/*
 * Collects components of type T depth-first from a component's object and its descendants, pruning
 * each child subtree whose root has a TLimit component. The start object is never pruned, and
 * inactive objects are skipped unless includeInactive is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// Collects the components of type T in this object and its children, without descending into children that hold a TLimit component
        /// </summary>
        public static T[] GetComponentsInChildrenWithLimit<T, TLimit>(this Component component, bool includeInactive)
        {
            var result = new List<T>();
            // An inactive start object returns an empty array, since its children cannot be active
            // in the hierarchy either.
            if (!includeInactive && !component.gameObject.activeInHierarchy)
            {
                return result.ToArray();
            }

            result.AddRange(component.GetComponents<T>());
            AddComponentsInChildrenWithLimit<T, TLimit>(component.transform, includeInactive, result);
            return result.ToArray();
        }

        private static void AddComponentsInChildrenWithLimit<T, TLimit>(Transform parent, bool includeInactive, List<T> result)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (!includeInactive && !child.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // The limiting child and everything below it are skipped, including the child's
                // own T components.
                if (child.GetComponent<TLimit>() != null)
                {
                    continue;
                }

                result.AddRange(child.GetComponents<T>());
                AddComponentsInChildrenWithLimit<T, TLimit>(child, includeInactive, result);
            }
        }
    }
}
