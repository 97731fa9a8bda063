/*
 * Serialized asset that holds a list of LoadableObjectReference entries and resolves them by load
 * ID or Unity GUID. Each lookup scans the list in order, removes null entries as it goes and
 * returns the first match. GetInstance then asks the found reference to create a new object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Pelsara.Framework.ResourceLoading
{
	public class ResourceLoaderObject : ScriptableObject, IResourceLoader
	{
		[SerializeField]
		private List<LoadableObjectReference> referenceList = new List<LoadableObjectReference>();
		
		public int Count {
			get {
				return referenceList.Count;
			}
		}

		public bool Contains (string loadId)
		{
			return ReferenceByLoadId(loadId) != null;
		}

		public UnityEngine.Object GetInstance (string loadId)
		{
			var reference = ReferenceByLoadId(loadId);
			if (reference != null)
			{
				return reference.CreateInstance();
			}
			return null;
		}

		/// <summary>
		/// Instantiates first, then returns the object if it is a T, or the T component of a new
		/// GameObject; any other result gives null.
		/// </summary>
		public T GetInstance<T> (string loadId) where T : UnityEngine.Object
		{
			var reference = ReferenceByLoadId(loadId);
			if (reference != null) {
				var loadedObj = reference.CreateInstance();
				if (loadedObj is T) {
					return (T) loadedObj;
				}
				
				if (loadedObj is GameObject) {
					var loadedGO = (GameObject) loadedObj;
					return loadedGO.GetComponent<T>();
				}
			}
			return null;
		}

		public void AddReference(IResourceReference reference)
		{
			var loadableObj = (LoadableObjectReference) reference;
			if (loadableObj != null) {
				referenceList.Add(loadableObj);
			}  else {
				Debug.LogError("IResourceReferense is not of type LoadableObjectReference!");
			}
		}
		
		public void RemoveReference(IResourceReference reference)
		{
			var loadableObj = (LoadableObjectReference) reference;
			if (loadableObj != null) {
				referenceList.Remove(loadableObj);
			}
		}

		public IResourceReference ReferenceByLoadId (string loadId)
		{
			// Removing at i shifts the next entry down, so i-- makes the loop visit that entry;
			// with duplicate IDs the earliest entry wins.
			for (int i=0; i<referenceList.Count; i++) {
				// Why? Sometimes when deleting the ScriptableObjects they where left null.
				if (referenceList[i] == null) {
					referenceList.RemoveAt(i);
					i--;
				} else if (referenceList[i].LoadID == loadId) {
					return referenceList[i];
				}
			}
			return null;
		}

		public IResourceReference ReferencyByGUID(string guid)
		{
			for (int i=0; i<referenceList.Count; i++) {
				// Why? Sometimes when deleting the ScriptableObjects they where left null.
				if (referenceList[i] == null) {
					referenceList.RemoveAt(i);
					i--;
				} else if (referenceList[i].UnityGUID == guid) {
					return referenceList[i];
				}
			}
			return null;

		}
	}
}
