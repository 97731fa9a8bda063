#region Using directives

using System;
using UnityEngine;
using UnityEngine.Serialization;
using Pelsara.Framework.ResourceLoading;

#endregion

/// <summary>
/// ScriptableObject asset that records where a loadable object lives under Resources and the IDs
/// used to find it.
/// </summary>
public class LoadableObjectReference : ScriptableObject, IResourceReference
{

	[SerializeField]
	[FormerlySerializedAs("name")]
	private string referenceName;
	[SerializeField]
	private string path;
	[SerializeField]
	private string unityGuid;
	[SerializeField]
	private string loadID;
	
	/// <summary>
	/// Not serialized, so the loaded asset is cached only for this object's lifetime.
	/// </summary>
	private UnityEngine.Object resourcesObject;

	public string ReferenceName {
		get {
			return referenceName;
		}
	}

	public string UnityGUID {
		get {
			return unityGuid;
		}
	}

	public string LoadID {
		get {
			// Created on first read when empty; after that the same ID is returned.
			if (string.IsNullOrEmpty(loadID)) {
				loadID = Guid.NewGuid().ToString();
			}
			return loadID;
		}
	}

	/// <summary>
	/// Instantiate the object this reference belongs to.
	/// </summary>
	public UnityEngine.Object CreateInstance()
	{
		// Loads from Resources once and reuses the cached asset on later calls.
		if (resourcesObject == null)
			this.resourcesObject = Resources.Load(path);

		if (resourcesObject == null)
			Debug.LogError("Failed to load object at path " + path);
		
		return UnityEngine.Object.Instantiate(resourcesObject);
	}

	/// <summary>
	/// This method is added to fix an issue when you copy LoadableObjectReference objects
	/// individually instead of first copying the resources folder. If this was not added
	/// old references get messed up. The issue was the path to the object was incorrect since
	/// the name on the loadableObject reference was outdated because a new resource was copied 
	/// into the resources folder because it shared a name.
	/// </summary>
	public void UpdateReference(UnityEngine.Object target)
	{
		// Only the name changes here; path and GUID stay as they were.
		this.referenceName = target.name;
		Debug.LogWarning("Outside the Editor IResourceReference.UpdateReference only updates the name");
	}
}
