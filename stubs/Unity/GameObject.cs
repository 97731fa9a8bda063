// Stand-in for the Unity engine (UnityEngine.GameObject).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeSelfValue = true;
		internal bool isLive;
		internal bool destroyPending;
		internal int sceneHandle = SceneManager.creationHandle;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true, components)
		{
		}

		internal GameObject(string name, bool live, params Type[] componentTypes)
		{
			this.name = name;
			isLive = live;
			bool rect = componentTypes != null && componentTypes.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			transformComponent = rect ? new RectTransform() : new Transform();
			transformComponent.owner = this;
			components.Add(transformComponent);
			if (live)
			{
				Lifecycle.Register(this);
			}
			if (componentTypes != null)
			{
				foreach (Type type in componentTypes)
				{
					if (!typeof(Transform).IsAssignableFrom(type))
					{
						AddComponent(type);
					}
				}
			}
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and reports an error for
		/// the others.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool isStatic { get; set; }

		public Scene scene
		{
			get
			{
				GameObject root = transformComponent.root.owner;
				if (root.sceneHandle == Scene.DontDestroyOnLoadScene.handleValue)
				{
					return Scene.DontDestroyOnLoadScene;
				}
				for (int i = 0; i < SceneManager.sceneCount; i++)
				{
					if (SceneManager.GetSceneAt(i).handleValue == root.sceneHandle)
					{
						return SceneManager.GetSceneAt(i);
					}
				}
				return default(Scene);
			}
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (isDestroyed)
				{
					return false;
				}
				Transform t = transformComponent;
				while (t != null)
				{
					if (!t.owner.activeSelfValue)
					{
						return false;
					}
					t = t.parentTransform;
				}
				return true;
			}
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
			{
				return;
			}
			bool parentActive = transformComponent.parentTransform == null || transformComponent.parentTransform.owner.activeInHierarchy;
			if (!value && parentActive && isLive)
			{
				Lifecycle.Deactivate(this);
			}
			activeSelfValue = value;
			if (value && parentActive && isLive)
			{
				Lifecycle.Activate(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(transformComponent is RectTransform))
				{
					ReplaceTransform(new RectTransform());
					return transformComponent;
				}
				return componentType.IsInstanceOfType(transformComponent) ? null : transformComponent;
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && !required.IsAbstract && !required.IsInterface && GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(component);
			if (isLive)
			{
				Lifecycle.ComponentAdded(component);
			}
			return component;
		}

		internal void AttachComponent(Component component)
		{
			component.owner = this;
			components.Add(component);
		}

		internal void ReplaceTransform(Transform newTransform)
		{
			Transform old = transformComponent;
			newTransform.owner = this;
			newTransform.CopyFrom(old);
			components[components.IndexOf(old)] = newTransform;
			transformComponent = newTransform;
			old.isDestroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found && !component.isDestroyed)
				{
					return found;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component) && !component.isDestroyed)
				{
					return component;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component component in components)
			{
				if ((component.GetType().Name == type || component.GetType().FullName == type) && !component.isDestroyed)
				{
					return component;
				}
			}
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.isDestroyed).OfType<T>().ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();
		}

		private IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				yield break;
			}
			yield return this;
			foreach (Transform child in transformComponent.children.ToArray())
			{
				if (child.owner.isDestroyed)
				{
					continue;
				}
				foreach (GameObject descendant in child.owner.SelfAndDescendants(includeInactive))
				{
					yield return descendant;
				}
			}
		}

		private IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
		{
			Transform t = transformComponent;
			while (t != null)
			{
				if (includeInactive || t.owner.activeInHierarchy)
				{
					yield return t.owner;
				}
				t = t.parentTransform;
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return GetComponentsInParent<T>(includeInactive).FirstOrDefault();
		}

		public Component GetComponentInParent(Type type)
		{
			return SelfAndAncestors(false).SelectMany(g => g.GetComponents(type)).FirstOrDefault();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
			{
				received |= Lifecycle.InvokeMessage(behaviour, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (GameObject g in SelfAndAncestors(false).ToArray())
			{
				foreach (MonoBehaviour behaviour in g.GetComponents<MonoBehaviour>())
				{
					received |= Lifecycle.InvokeMessage(behaviour, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(false))
			{
				received |= Lifecycle.InvokeMessage(behaviour, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string rootName = path.Split('/')[0];
				foreach (GameObject root in Lifecycle.LiveObjects().Where(g => g.transformComponent.parentTransform == null && g.activeInHierarchy))
				{
					if (root.name == rootName)
					{
						if (path.Length == rootName.Length)
						{
							return root;
						}
						Transform found = root.transformComponent.Find(path.Substring(rootName.Length + 1));
						if (found != null && found.owner.activeInHierarchy)
						{
							return found.owner;
						}
					}
				}
				return null;
			}
			return Lifecycle.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// An undefined tag just finds nothing here and gives null, while Unity throws a
		/// UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Lifecycle.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Lifecycle.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		/// <summary>
		/// Only a named object with a Transform is made here, while Unity also adds a mesh filter,
		/// a mesh renderer and a collider for the shape.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			return new GameObject(type.ToString());
		}
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}
