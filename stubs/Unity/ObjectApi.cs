// Stand-in for the Unity engine (UnityEngine.Object): Instantiate, Destroy, DontDestroyOnLoad and the Find functions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public partial class Object
	{
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, true, position, rotation);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Instantiate(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Instantiate(original, parent, true, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Lifecycle.ScheduleDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Lifecycle.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Lifecycle.DestroyNow(obj);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here. Unity refuses to destroy assets unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Lifecycle.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Lifecycle.ScheduleDestroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Lifecycle.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject;
			if (gameObject == null && target is Component component)
			{
				gameObject = component.gameObject;
			}
			if (gameObject != null)
			{
				// This stub moves the object's root to the DontDestroyOnLoad scene, even when
				// given a child. Unity acts only on root GameObjects and warns otherwise.
				gameObject.transform.root.gameObject.sceneHandle = Scene.DontDestroyOnLoadScene.handleValue;
			}
		}

		private static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				return Lifecycle.LiveScriptableObjects().Where(type.IsInstanceOfType);
			}
			if (type == typeof(GameObject))
			{
				return Lifecycle.LiveObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>();
			}
			IEnumerable<Object> components = Lifecycle.LiveObjects()
				.Where(g => includeInactive || g.activeInHierarchy)
				.SelectMany(g => g.components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)));
			if (type.IsAssignableFrom(typeof(ScriptableObject)))
			{
				components = components.Concat(Lifecycle.LiveScriptableObjects());
			}
			return components;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindAll(typeof(T), false).FirstOrDefault();
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindAll(type, false).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindAll(typeof(T), false).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return FindAll(type, false).ToArray();
		}

		internal static Object[] FindObjectsIncludingInactive(Type type)
		{
			return FindAll(type, true).ToArray();
		}
	}
}
