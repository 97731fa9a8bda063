// Stand-in for the Unity engine (UnityEngine.Resources): loads the plain data files under src/Assets/Resources (format: see ResourceLoader.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static string RootPath
		{
			get { return ResourceLoader.RootPath; }
			set { ResourceLoader.RootPath = value; }
		}

		public static Object Load(string path)
		{
			return ResourceLoader.Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return ResourceLoader.Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return ResourceLoader.Load(path, systemTypeInstance);
		}

		public static ResourceRequest LoadAsync(string path)
		{
			// Loads at once and returns a request already complete; Unity finishes it on a later
			// frame.
			return new ResourceRequest(Load(path));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(Load<T>(path));
		}

		public static Object[] LoadAll(string path)
		{
			return ResourceLoader.LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return ResourceLoader.LoadAll(path, systemTypeInstance);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return ResourceLoader.LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
		}

		// Unity promises no order; the scene loaded last comes first here, so that the game scene's objects are found before the boot scene's.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> result = Object.FindObjectsIncludingInactive(type).Reverse().ToList();
			result.AddRange(ResourceLoader.LoadedObjects(type).Where(o => !result.Contains(o)));
			return result.ToArray();
		}

		/// <summary>
		/// Does nothing here; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		/// <summary>
		/// Frees nothing and is complete on return.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal ResourceRequest(Object asset)
		{
			this.asset = asset;
			Complete();
		}

		public Object asset { get; private set; }
	}
}
