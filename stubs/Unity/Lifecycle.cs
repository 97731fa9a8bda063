// Stand-in for the Unity engine's player loop internals: the live objects and the MonoBehaviour messages (Awake, OnEnable, Start, Update, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		private static readonly List<GameObject> liveObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
		private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

		internal static void Register(GameObject gameObject)
		{
			liveObjects.Add(gameObject);
		}

		internal static void Register(ScriptableObject scriptableObject)
		{
			scriptableObjects.Add(scriptableObject);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			return liveObjects.Where(g => !g.isDestroyed).ToArray();
		}

		internal static IEnumerable<ScriptableObject> LiveScriptableObjects()
		{
			return scriptableObjects.Where(s => !s.isDestroyed).ToArray();
		}

		internal static IEnumerable<MonoBehaviour> Behaviours()
		{
			return behaviours.ToArray();
		}

		internal static List<GameObject> Roots()
		{
			return liveObjects.Where(g => !g.isDestroyed && g.transformComponent.parentTransform == null).ToList();
		}

		internal static int RootIndex(GameObject gameObject)
		{
			return Roots().IndexOf(gameObject);
		}

		internal static void SetRootIndex(GameObject gameObject, int index)
		{
			List<GameObject> roots = Roots();
			roots.Remove(gameObject);
			index = Mathf.Clamp(index, 0, roots.Count);
			liveObjects.Remove(gameObject);
			int position = index < roots.Count ? liveObjects.IndexOf(roots[index]) : liveObjects.Count;
			liveObjects.Insert(position, gameObject);
		}

		internal static MethodInfo FindMessage(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo method;
			if (messageCache.TryGetValue(key, out method))
			{
				return method;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					.OrderBy(m => m.GetParameters().Length)
					.FirstOrDefault();
				if (method != null)
				{
					break;
				}
			}
			messageCache[key] = method;
			return method;
		}

		internal static object Call(Object target, string name, object argument = null)
		{
			MethodInfo method = FindMessage(target.GetType(), name);
			if (method == null)
			{
				return null;
			}
			return Invoke(target, method, argument);
		}

		internal static object Invoke(Object target, MethodInfo method, object argument)
		{
			try
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && argument == null && parameters[0].ParameterType.IsValueType)
				{
					argument = Activator.CreateInstance(parameters[0].ParameterType);
				}
				object[] arguments = parameters.Length == 0 ? null : new[] { argument };
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}

		internal static bool InvokeMessage(MonoBehaviour behaviour, string name, object argument)
		{
			MethodInfo method = FindMessage(behaviour.GetType(), name);
			if (method == null)
			{
				return false;
			}
			Invoke(behaviour, method, argument);
			return true;
		}

		internal static void ComponentAdded(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null)
			{
				return;
			}
			behaviours.Add(behaviour);
			if (component.owner.activeInHierarchy)
			{
				Wake(behaviour);
			}
		}

		private static void Wake(MonoBehaviour behaviour)
		{
			if (behaviour.isDestroyed || !behaviour.owner.activeInHierarchy)
			{
				return;
			}
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				Call(behaviour, "Awake");
			}
			if (behaviour.enabled && !behaviour.enableCalled && !behaviour.isDestroyed && behaviour.owner.activeInHierarchy)
			{
				behaviour.enableCalled = true;
				Call(behaviour, "OnEnable");
			}
		}

		private static void Sleep(MonoBehaviour behaviour)
		{
			if (behaviour.enableCalled)
			{
				behaviour.enableCalled = false;
				Call(behaviour, "OnDisable");
			}
		}

		private static IEnumerable<GameObject> Subtree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transformComponent.children.ToArray())
			{
				foreach (GameObject g in Subtree(child.owner))
				{
					yield return g;
				}
			}
		}

		internal static void Activate(GameObject root)
		{
			if (!root.isLive)
			{
				return;
			}
			foreach (GameObject g in Subtree(root).ToArray())
			{
				if (!g.activeInHierarchy)
				{
					continue;
				}
				foreach (MonoBehaviour behaviour in g.components.OfType<MonoBehaviour>().ToArray())
				{
					Wake(behaviour);
				}
			}
		}

		internal static void Deactivate(GameObject root)
		{
			if (!root.isLive)
			{
				return;
			}
			foreach (GameObject g in Subtree(root).ToArray())
			{
				foreach (MonoBehaviour behaviour in g.components.OfType<MonoBehaviour>().ToArray())
				{
					Sleep(behaviour);
					StopCoroutines(behaviour);
				}
			}
		}

		internal static void HierarchyActivationChanged(GameObject gameObject, bool wasActive)
		{
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive && !isActive)
			{
				Deactivate(gameObject);
			}
			else if (!wasActive && isActive)
			{
				Activate(gameObject);
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour monoBehaviour = behaviour as MonoBehaviour;
			if (monoBehaviour == null || behaviour.owner == null || !behaviour.owner.isLive || !behaviour.owner.activeInHierarchy)
			{
				return;
			}
			if (behaviour.enabled)
			{
				Wake(monoBehaviour);
			}
			else
			{
				Sleep(monoBehaviour);
			}
		}

		internal static void MakeLive(GameObject root)
		{
			foreach (GameObject g in Subtree(root).ToArray())
			{
				if (g.isLive)
				{
					continue;
				}
				g.isLive = true;
				liveObjects.Add(g);
				foreach (MonoBehaviour behaviour in g.components.OfType<MonoBehaviour>())
				{
					behaviours.Add(behaviour);
				}
			}
			Activate(root);
		}

		internal static void RunStarts()
		{
			bool any = true;
			for (int pass = 0; any && pass < 100; pass++)
			{
				any = false;
				foreach (MonoBehaviour behaviour in behaviours.ToArray())
				{
					if (!behaviour.started && behaviour.awoken && behaviour.isActiveAndEnabled)
					{
						behaviour.started = true;
						any = true;
						IEnumerator routine = Call(behaviour, "Start") as IEnumerator;
						if (routine != null && !behaviour.isDestroyed)
						{
							behaviour.StartCoroutine(routine);
						}
					}
				}
			}
		}

		internal static void RunMessage(string name)
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (behaviour.started && behaviour.isActiveAndEnabled)
				{
					Call(behaviour, name);
				}
			}
		}

		internal static void RunCoroutines(CoroutinePhase phase)
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (!coroutine.finished)
				{
					coroutine.Resume(phase);
				}
			}
			coroutines.RemoveAll(c => c.finished);
		}

		internal static void StopCoroutines(MonoBehaviour behaviour)
		{
			foreach (Coroutine coroutine in coroutines)
			{
				if (coroutine.owner == behaviour)
				{
					coroutine.finished = true;
				}
			}
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			if (ReferenceEquals(target, null) || target.isDestroyed)
			{
				return;
			}
			if (delay > 0f)
			{
				timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, target));
				return;
			}
			GameObject gameObject = target as GameObject;
			if (gameObject != null)
			{
				gameObject.destroyPending = true;
			}
			if (!pendingDestroy.Contains(target))
			{
				pendingDestroy.Add(target);
			}
		}

		internal static void RunPendingDestroys()
		{
			foreach (KeyValuePair<float, Object> entry in timedDestroy.Where(e => e.Key <= Time.time).ToArray())
			{
				timedDestroy.Remove(entry);
				ScheduleDestroy(entry.Value, 0f);
			}
			while (pendingDestroy.Count > 0)
			{
				Object[] targets = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object target in targets)
				{
					DestroyNow(target);
				}
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (ReferenceEquals(target, null) || target.isDestroyed)
			{
				return;
			}
			GameObject gameObject = target as GameObject;
			if (gameObject != null)
			{
				DestroyGameObject(gameObject);
				return;
			}
			Component component = target as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				DestroyComponent(component);
				return;
			}
			ScriptableObject scriptableObject = target as ScriptableObject;
			if (scriptableObject != null)
			{
				Call(scriptableObject, "OnDisable");
				Call(scriptableObject, "OnDestroy");
				scriptableObjects.Remove(scriptableObject);
			}
			target.isDestroyed = true;
		}

		private static void DestroyComponent(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				Sleep(behaviour);
				StopCoroutines(behaviour);
				CancelInvokes(behaviour);
				if (behaviour.awoken)
				{
					Call(behaviour, "OnDestroy");
				}
				behaviours.Remove(behaviour);
			}
			component.isDestroyed = true;
			if (component.owner != null)
			{
				component.owner.components.Remove(component);
			}
		}

		private static void DestroyGameObject(GameObject root)
		{
			List<GameObject> subtree = new List<GameObject>();
			if (root.isLive)
			{
				Deactivate(root);
			}
			foreach (GameObject g in Subtree(root))
			{
				subtree.Add(g);
				foreach (MonoBehaviour behaviour in g.components.OfType<MonoBehaviour>().ToArray())
				{
					StopCoroutines(behaviour);
					CancelInvokes(behaviour);
					if (behaviour.awoken && !behaviour.destroyCalled)
					{
						behaviour.destroyCalled = true;
						Call(behaviour, "OnDestroy");
					}
				}
			}
			Transform parent = root.transformComponent.parentTransform;
			if (parent != null)
			{
				parent.children.Remove(root.transformComponent);
			}
			foreach (GameObject g in subtree)
			{
				foreach (Component component in g.components)
				{
					component.isDestroyed = true;
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null)
					{
						behaviours.Remove(behaviour);
					}
				}
				g.isDestroyed = true;
				liveObjects.Remove(g);
			}
		}

		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

		internal sealed class InvokeEntry
		{
			public MonoBehaviour target;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		internal static void CancelInvokes(MonoBehaviour behaviour, string methodName = null)
		{
			invokes.RemoveAll(e => e.target == behaviour && (methodName == null || e.methodName == methodName));
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToArray())
			{
				if (entry.time > Time.time || !invokes.Contains(entry))
				{
					continue;
				}
				if (entry.target.isDestroyed)
				{
					invokes.Remove(entry);
					continue;
				}
				if (entry.repeatRate > 0f)
				{
					entry.time += entry.repeatRate;
				}
				else
				{
					invokes.Remove(entry);
				}
				if (entry.target.isActiveAndEnabled || entry.repeatRate <= 0f)
				{
					if (!InvokeMessage(entry.target, entry.methodName, null))
					{
						Debug.LogError("Trying to Invoke method: " + entry.target.GetType().Name + "." + entry.methodName + " couldn't be called.");
					}
				}
			}
		}

		internal static void Reset()
		{
			foreach (GameObject g in Roots())
			{
				DestroyGameObject(g);
			}
			liveObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			timedDestroy.Clear();
			invokes.Clear();
		}
	}
}
