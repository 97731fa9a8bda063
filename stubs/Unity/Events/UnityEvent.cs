// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent, UnityAction): a plain list of listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		private readonly List<System.Delegate> listeners = new List<System.Delegate>();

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
			foreach (System.Delegate call in Calls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
