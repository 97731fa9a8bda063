/*
 * Base classes that turn one socket message type into parsed callbacks. A subclass names its
 * message type and parses the raw message into one, two or three values; Initialize subscribes
 * Invoke through MessageTypeListenerRegistry. For each message that parses, the default callback
 * runs only when no callbacks of either kind are registered. Then the typed callbacks run,
 * followed by the untyped generic ones. Both lists are walked from the end, so a callback can
 * remove itself mid-loop without skipping the others.
 */
using System.Collections.Generic;
using System;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer {
	public abstract class ServerMessageListener {
		protected List<Action> genericCallbacks = new List<Action>();
		/// <summary>
		/// Tells the registry which incoming message type feeds this listener.
		/// </summary>
		protected abstract SocketReceiveMessageType socketMessageType { get; }

		public void AddCallback (Action callback) {
			this.genericCallbacks.Add(callback);
		}

		public void RemoveCallback (Action callback) {
			this.genericCallbacks.Remove(callback);
		}

		public virtual void Initialize () {
			
		}

		/// <summary>
		/// Walking backwards keeps removal safe: removing index i shifts only later entries, which
		/// have already run.
		/// </summary>
		protected void Invoke() {
			for (int i = this.genericCallbacks.Count - 1; i >= 0; i--) {
				this.genericCallbacks[i]();
			}
		}
	}

	public abstract class ServerMessageListener<T> : ServerMessageListener {
		protected Action<T> defaultCallback;
		protected List<Action<T>> callbacks = new List<Action<T>>();

		public void SetDefaultCallback (Action<T> callback) {
			this.defaultCallback = callback;
		}

		/// <summary>
		/// Inserting at index 0, combined with the backward walk in Invoke, makes callbacks run in
		/// the order they were added. The two- and three-value variants use Add instead, so their
		/// newest callback runs first.
		/// </summary>
		public void AddCallback (Action<T> callback) {
			this.callbacks.Insert(0, callback);
		}

		public void RemoveCallback (Action<T> callback) {
			this.callbacks.Remove(callback);
		}
	}

	public abstract class ServerMessageListener<TMessage, T> : ServerMessageListener<T> where TMessage : class {
		protected abstract bool ParseMessage (TMessage message, out T obj);

		public override void Initialize () {
			MessageTypeListenerRegistry.Subscribe<TMessage>(this.socketMessageType, this.Invoke);
		}

		public void Invoke (TMessage message) {
			// A message that fails to parse reaches no callback at all, not even the default.
			if (!this.ParseMessage(message, out T obj)) {
				return;
			}

			// The default acts as a fallback. For example, with one ListenOnce waiter attached it
			// is skipped; once that waiter detaches, the next message goes to the default.
			if (genericCallbacks.IsEmpty() && callbacks.IsEmpty()) {
				defaultCallback.Dispatch(obj);
			}

			//Callbacks should be called in reverse order since users sometimes want to add events only once...
			for (int i = callbacks.Count - 1; i >= 0 ; i--) {
				callbacks[i](obj);
			}

			Invoke();
		}
	}

	public abstract class ServerMessageListener<TMessage, T1, T2> : ServerMessageListener where TMessage : class {
		protected Action<T1, T2> defaultCallback;
		protected abstract bool ParseMessage (TMessage message, out T1 obj1, out T2 obj2);
		protected List<Action<T1, T2>> callbacks = new List<Action<T1, T2>>();

		public override void Initialize () {
			MessageTypeListenerRegistry.Subscribe<TMessage>(this.socketMessageType, this.Invoke);
		}

		public void SetDefaultCallback (Action<T1, T2> callback) {
			this.defaultCallback = callback;
		}

		public void AddCallback (Action<T1, T2> callback) {
			this.callbacks.Add(callback);
		}

		public void RemoveCallback (Action<T1, T2> callback) {
			this.callbacks.Remove(callback);
		}

		public void Invoke (TMessage message) {
			if (!this.ParseMessage(message, out T1 obj1, out T2 obj2)) {
				return;
			}

			if (genericCallbacks.IsEmpty() && callbacks.IsEmpty()) {
				defaultCallback.Dispatch(obj1, obj2);
			}

			//Callbacks should be called in reverse order since users sometimes want to add events only once...
			for (int i = callbacks.Count - 1; i >= 0; i--) {
				callbacks[i](obj1, obj2);
			}

			Invoke();
		}
	}

	public abstract class ServerMessageListener<TMessage, T1, T2, T3> : ServerMessageListener where TMessage : class {
		protected Action<T1, T2, T3> defaultCallback;
		protected abstract bool ParseMessage (TMessage message, out T1 obj1, out T2 obj2, out T3 obj3);
		protected List<Action<T1, T2, T3>> callbacks = new List<Action<T1, T2, T3>>();

		public override void Initialize () {
			MessageTypeListenerRegistry.Subscribe<TMessage>(this.socketMessageType, this.Invoke);
		}

		public void SetDefaultCallback (Action<T1, T2, T3> callback) {
			this.defaultCallback = callback;
		}

		public void AddCallback (Action<T1, T2, T3> callback) {
			this.callbacks.Add(callback);
		}

		public void RemoveCallback (Action<T1, T2, T3> callback) {
			this.callbacks.Remove(callback);
		}

		public void Invoke (TMessage message) {
			if (!this.ParseMessage(message, out T1 obj1, out T2 obj2, out T3 obj3)) {
				return;
			}

			if (genericCallbacks.IsEmpty() && callbacks.IsEmpty()) {
				defaultCallback.Dispatch(obj1, obj2, obj3);
			}

			//Callbacks should be called in reverse order since users sometimes want to add events only once...
			for (int i = callbacks.Count - 1; i >= 0; i--) {
				callbacks[i](obj1, obj2, obj3);
			}

			Invoke();
		}
	}
}
