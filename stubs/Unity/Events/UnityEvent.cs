// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent, UnityAction): a plain list of listeners, after the calls set in a prefab
// ("persistentCalls": a target object or component, a public method of it and its one optional argument, as the inspector sets them).
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[System.Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public string argument;

		internal void Invoke()
		{
			if (target == null)
			{
				return;
			}
			// Unity stores a persistent call's argument with its type (int, float, string, bool or
			// object) and binds the method by that type; here the argument is text, converted to
			// the parameter type of the first public method whose name and parameter count match.
			int parameters = string.IsNullOrEmpty(argument) ? 0 : 1;
			foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				ParameterInfo[] parameterInfos = method.GetParameters();
				if (method.Name == methodName && parameterInfos.Length == parameters)
				{
					method.Invoke(target, parameters == 0 ? null : new[] { System.Convert.ChangeType(argument, parameterInfos[0].ParameterType, CultureInfo.InvariantCulture) });
					return;
				}
			}
			Debug.LogError("UnityEvent: " + target.GetType().Name + " has no public method " + methodName + " taking " + parameters + " argument(s)");
		}
	}

	public abstract class UnityEventBase
	{
		private readonly List<System.Delegate> listeners = new List<System.Delegate>();

		private List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		protected void Add(System.Delegate call)
		{
			if (call != null)
			{
				listeners.Add(call);
			}
		}

		protected void Remove(System.Delegate call)
		{
			listeners.RemoveAll(listener => listener.Equals(call));
		}

		protected System.Delegate[] Calls()
		{
			return listeners.ToArray();
		}

		protected void InvokePersistentCalls()
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				call.Invoke();
			}
		}
	}

	[System.Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		public void Invoke()
		{
			InvokePersistentCalls();
			foreach (System.Delegate call in Calls())
			{
				((UnityAction)call)();
			}
		}
	}

	[System.Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistentCalls();
			foreach (System.Delegate call in Calls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
