/*
 * Generic base for listeners of one server message type that yields four parsed values.
 * `Initialize` subscribes `Invoke` for `socketMessageType`. Each arriving message is parsed by the
 * subclass, then passed to the registered callbacks. The default callback runs only when no
 * callbacks of either kind exist. Finally the inherited parameterless `Invoke` runs.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using UnityEngine;

namespace Pelsara.Mirage.Multiplayer
{
	public abstract class ServerMessageListener<TMessage, T1, T2, T3, T4> : ServerMessageListener where TMessage : class
	{
		protected Action<T1, T2, T3, T4> defaultCallback;

		protected List<Action<T1, T2, T3, T4>> callbacks = new List<Action<T1, T2, T3, T4>>();

		protected ServerMessageListener()
		{
		}

		/// <summary>
		/// Messages reach `Invoke` only after this subscription, so `Initialize` has to run before
		/// any messages are expected.
		/// </summary>
		public override void Initialize()
		{
			MessageTypeListenerRegistry.Subscribe<TMessage>(socketMessageType, Invoke);
		}

		/// <summary>
		/// Subclasses turn the message into four values; returning false drops the message, and no
		/// callback runs.
		/// </summary>
		protected abstract bool ParseMessage(TMessage message, out T1 obj1, out T2 obj2, out T3 obj3, out T4 obj4);

		public void SetDefaultCallback(Action<T1, T2, T3, T4> callback)
		{
			defaultCallback = callback;
		}

		public void AddCallback(Action<T1, T2, T3, T4> callback)
		{
			callbacks.Add(callback);
		}

		public void RemoveCallback(Action<T1, T2, T3, T4> callback)
		{
			callbacks.Remove(callback);
		}

		public void Invoke(TMessage message)
		{
			T1 t1 = default(T1);
			T2 t2 = default(T2);
			T3 t3 = default(T3);
			T4 t4 = default(T4);

			if (!ParseMessage(message, out t1, out t2, out t3, out t4))
			{
				return;
			}

			// The default callback is a fallback: it runs only when both the inherited
			// `genericCallbacks` and this list are empty.
			if (genericCallbacks.IsEmpty() && callbacks.IsEmpty())
			{
				defaultCallback.Dispatch(t1, t2, t3, t4);
			}

			// Walking the list backwards lets a callback remove itself during dispatch without the
			// next callback being skipped.
			for (int i = (callbacks.Count - 1); i >= 0; i--)
			{
				callbacks[i].Invoke(t1, t2, t3, t4);
			}

			Invoke();
		}
	}
}
