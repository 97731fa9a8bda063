/*
 * Builds and drives a tree of data visualizers. Create finds the nearest visualizer components
 * below each node, groups them by the data type they accept, and wraps each in a typed
 * VisualizerWrapper so it can be called with an untyped item. Initialize and Display pass the item
 * only to groups whose type the item's runtime type satisfies, while Reset and Release reach every
 * group. A parent runs its own hook before its children on create, initialize and display, and
 * after them on reset and release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
	public abstract class VisualizerWrapper
	{
		public abstract void Create();
		public abstract void Initialize(object data);
		public abstract void Display();
		public abstract void Reset();
		public abstract void Release();
	}
	
	public class VisualizerWrapper<TVisualizerData> : VisualizerWrapper
	{
		private IDataVisualizer<TVisualizerData> visualizer;

		public VisualizerWrapper(IDataVisualizer<TVisualizerData> visualizer)
		{
			this.visualizer = visualizer;
		}

		public override void Create()
		{
			visualizer.Create();
		}

		public override void Initialize(object data)
		{
			// DataVisualizer calls this only for a matching key; an item of another type would
			// throw InvalidCastException.
			visualizer.Initialize((TVisualizerData)data);
		}

		public override void Display()
		{
			visualizer.Display();
		}

		public override void Reset()
		{
			visualizer.Reset();
		}

		public override void Release()
		{
			visualizer.Release();
		}
	}
	
	public abstract class DataVisualizer<T> : MonoBehaviour, IDataVisualizer, IDataVisualizer<T>
	{
		public T Item { get; private set; }

		private Type itemType;

		/// <summary>
		/// Keyed by each child's data type, for example IVisualizableAsCard or ICardName, and
		/// rebuilt on every Create.
		/// </summary>
		private Dictionary<Type, List<VisualizerWrapper>> childVisualizersPerType =
			new Dictionary<Type, List<VisualizerWrapper>>();

		public void Create()
		{
			childVisualizersPerType.Clear();

			// finds all the visualizers in this visualizer
			Action<Transform> setupChildVisualizers = null;
			var genericVisualizerType = typeof(VisualizerWrapper<>);
			var nonGenericType = typeof(IDataVisualizer);
			setupChildVisualizers = (Transform parentTransform) =>
			{
				for (var i = 0; i < parentTransform.childCount; i++)
				{
					var childTransform = parentTransform.GetChild(i);
					var childVisualizers = childTransform.GetComponents<IDataVisualizer>();
					// A child with no visualizer is searched further down. A child that has
					// visualizers is not descended into here, because its own Create, reached
					// through wrapper.Create, sets up its subtree.
					if (childVisualizers.Length == 0)
					{
						setupChildVisualizers(childTransform);
					}
					else
					{
						for (int j = 0; j < childVisualizers.Length; j++)
						{
							var dataVisualizerType = childVisualizers[j].GetType();
							// Climbs base types while they still implement IDataVisualizer and
							// ends at the closed DataVisualizer<T>, since MonoBehaviour does not
							// implement it. For example, CostDisplay stops at
							// DataVisualizer<IVisualizableAsCard>, whose argument becomes the key.
							while (dataVisualizerType.BaseType != null && nonGenericType.IsAssignableFrom(dataVisualizerType.BaseType))
								dataVisualizerType = dataVisualizerType.BaseType;
							if (dataVisualizerType == null) break;
							
							var itemType = dataVisualizerType.GetGenericArguments()[0];

							List<VisualizerWrapper> wrappers;
							if (!childVisualizersPerType.TryGetValue(itemType, out wrappers))
							{
								wrappers = new List<VisualizerWrapper>();
								childVisualizersPerType[itemType] = wrappers;
							}

							// Reflection builds VisualizerWrapper<T> for that key, so later
							// untyped calls reach the child's typed methods.
							var concreteVisualizerType = genericVisualizerType.MakeGenericType(itemType);
							var wrapper = Activator.CreateInstance(concreteVisualizerType, childVisualizers[j]) as VisualizerWrapper;
							wrappers.Add(wrapper);
							
							wrapper.Create();
						}
					}
				}
			};

			OnCreate();
			setupChildVisualizers(transform);
		}
		
		protected virtual void OnCreate() { }
		
		public void Initialize(T item)
		{
			Item = item;
			// A null item leaves itemType null, and IsAssignableFrom(null) is false, so no child
			// is initialized or displayed.
			itemType = item == null ? null : item.GetType();

			// bind all child visualizers
			OnInitialize(item);
			foreach (var key in childVisualizersPerType.Keys)
			{
				// Matching uses the runtime type: an item that also implements IIsNew reaches
				// NewIndicator children, and one that does not skips them.
				var matchesType = key.IsAssignableFrom(itemType);
				if (!matchesType) continue;

				var visualizers = childVisualizersPerType[key];
				foreach (var visualizer in visualizers)
				{
					visualizer.Initialize(item);
				}
			}
		}

		protected virtual void OnInitialize(T item) { }

		public void Display()
		{
			OnDisplay();
			foreach (var key in childVisualizersPerType.Keys)
			{
				var matchesType = key.IsAssignableFrom(itemType);
				if (!matchesType) continue;

				var visualizers = childVisualizersPerType[key];
				foreach (var visualizer in visualizers)
				{
					visualizer.Display();
				}
			}
		}
		protected virtual void OnDisplay() { }
		public void Reset() {
			foreach (var key in childVisualizersPerType.Keys)
			{
				var visualizers = childVisualizersPerType[key];
				foreach (var visualizer in visualizers)
				{
					visualizer.Reset();
				}
			}
			OnReset();
		}
		protected virtual void OnReset() { }
		public void Release() {
			foreach (var key in childVisualizersPerType.Keys)
			{
				var visualizers = childVisualizersPerType[key];
				foreach (var visualizer in visualizers)
				{
					visualizer.Release();
				}
			}
			OnRelease();
		}
		protected virtual void OnRelease() { }
	}
}
