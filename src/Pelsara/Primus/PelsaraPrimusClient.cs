/*
 * Runs the game-server session. Authenticate gets credentials, logs in through IPangaeaClient,
 * stores the token and calls Connect, which opens a SocketConnection whose events are wrapped in
 * closures. OnUpdate runs those closures as OnOpen, OnMessage and OnClose, and sends a ping every
 * five seconds to keep Latency current. Messages emitted while offline wait until the next open.
 * Close, or a failed first connection, makes the client inactive, which stops any further
 * reconnecting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.External;
using Pelsara.Framework.Routines;
using Pelsara.Pangaea.Client;
using Pelsara.Pangaea.Client.Authentication;
using Pelsara.Pangaea.Client.Requests;
using Pelsara.Primus.Messages;
using Pelsara.Primus.WebSocket;
using Primus;
using Promises;
using UnityEngine;

namespace Pelsara.Primus
{
	/// <summary>
	/// Logs in to Pangaea, then keeps a socket to the game server of the current environment.
	/// Frames are JSON text: {"type": id, "data": {...}}. What arrives on the socket's thread is queued and handed on in Update.
	/// </summary>
	public class PelsaraPrimusClient : MonoBehaviour
	{
		/// <summary>
		/// Types 0 and 1 are handled inside OnMessage and never reach callbacks registered with On.
		/// </summary>
		private const int ERROR_MESSAGE_TYPE = 0;
		private const int PING_MESSAGE_TYPE = 1;
		private const float PING_INTERVAL = 5f;
		private const int RECONNECT_ATTEMPTS = 3;
		private const float RECONNECT_DELAY = 2f;

		protected ServiceReference<IPangaeaClient> pangaeaService;

		private readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
		private readonly Dictionary<int, List<Action<SocketEvent>>> messageCallbacks = new Dictionary<int, List<Action<SocketEvent>>>();
		private readonly Dictionary<PrimusEventType, List<Action<PrimusEvent>>> primusEventCallbacks = new Dictionary<PrimusEventType, List<Action<PrimusEvent>>>();
		/// <summary>
		/// Messages emitted while offline, each with an expiry; default(DateTime) means the message
		/// never expires.
		/// </summary>
		private readonly List<KeyValuePair<BaseSocketMessage, DateTime>> pendingMessages = new List<KeyValuePair<BaseSocketMessage, DateTime>>();

		private SocketConnection connection;
		private Promise connectPromise;
		private string sessionToken;
		private bool clientActive;
		/// <summary>
		/// True once a socket has opened since the last Close: a close before that fails the
		/// connect, while a close after it starts reconnecting.
		/// </summary>
		private bool wasConnected;
		private int reconnectAttempts;
		private float nextPingTime;
		private int latency;

		public bool IsConnected => connection != null && connection.IsOpen;

		public bool IsConnecting => connection != null && connection.IsConnecting;

		public bool IsClientActive => clientActive;

		public int Latency => latency;

		public IPromise Authenticate()
		{
			clientActive = true;
			// Resolved by OnOpen or rejected by FailConnecting; the local copy is returned because
			// both of them clear the field.
			connectPromise = new Promise();
			Promise promise = connectPromise;

			Login()
				.Then(OnLoginSucceeded)
				.Catch(OnLoginFailed);

			return promise;
		}

		public void Connect()
		{
			// Does nothing after Close or a failed login, so a reconnect timer that fires late
			// opens no socket; it also never opens a second socket beside one that is open or
			// opening.
			if (!clientActive || IsConnected || IsConnecting)
			{
				return;
			}

			PangaeaEnvironment environment = pangaeaService.Reference.Settings.GetCurrentEnvironment();
			Uri uri = new Uri(string.Format("ws://{0}:{1}/primus?token={2}", environment.Host, environment.Port, Uri.EscapeDataString(sessionToken)));

			SocketConnection socket = new SocketConnection();
			// Each closure keeps the socket it came from, so the handlers can ignore events from a
			// socket that has since been replaced or closed.
			socket.OnOpenEvent += () => received.Enqueue(() => OnOpen(socket));
			socket.OnMessageEvent += text => received.Enqueue(() => OnMessage(socket, text));
			socket.OnCloseEvent += error => received.Enqueue(() => OnClose(socket, error));
			connection = socket;
			socket.Open(uri);
		}

		public void Close()
		{
			clientActive = false;
			wasConnected = false;
			pendingMessages.Clear();

			if (connection != null)
			{
				connection.Close();
				connection = null;
			}
		}

		public void Emit(BaseSocketMessage message)
		{
			Emit(message, default(DateTime));
		}

		public void Emit(BaseSocketMessage message, DateTime expiresAt)
		{
			// Queued even while the client is inactive; queued messages go out in order on the
			// next open.
			if (!IsConnected)
			{
				pendingMessages.Add(new KeyValuePair<BaseSocketMessage, DateTime>(message, expiresAt));
				return;
			}

			Send(message.MessageTypeID, message.Data);
		}

		public void On<T>(int type, Action<T> callback)
		{
			On(type, socketEvent =>
			{
				T message = default(T);
				if (JsonWrapperExt.FromJson(socketEvent.data.ToString(), ref message))
				{
					callback(message);
				}
			});
		}

		/// <summary>
		/// The same callback added twice runs twice, and Off removes one occurrence per call.
		/// </summary>
		public void On(int type, Action<SocketEvent> callback)
		{
			List<Action<SocketEvent>> callbacks;
			if (!messageCallbacks.TryGetValue(type, out callbacks))
			{
				callbacks = new List<Action<SocketEvent>>();
				messageCallbacks[type] = callbacks;
			}

			callbacks.Add(callback);
		}

		public void Off(int type, Action<SocketEvent> callback)
		{
			List<Action<SocketEvent>> callbacks;
			if (messageCallbacks.TryGetValue(type, out callbacks))
			{
				callbacks.Remove(callback);
			}
		}

		public void OnPrimusEvent(PrimusEventType type, Action<PrimusEvent> callback)
		{
			List<Action<PrimusEvent>> callbacks;
			if (!primusEventCallbacks.TryGetValue(type, out callbacks))
			{
				callbacks = new List<Action<PrimusEvent>>();
				primusEventCallbacks[type] = callbacks;
			}

			callbacks.Add(callback);
		}

		protected virtual IPromise<User> Login()
		{
			return GetServiceCredentials().Then(credentials => pangaeaService.Reference.Authenticate(credentials));
		}

		protected virtual IPromise<LoginCredentials> GetServiceCredentials()
		{
			// The store answers at once, so its result is wrapped in an already resolved promise.
			return Promise<LoginCredentials>.Resolved(CredentialStoreFactory.GetStore().GetLoginCredentialsForGame(pangaeaService.Reference.Settings));
		}

		protected virtual void OnUpdate()
		{
			Action action;
			while (received.TryDequeue(out action))
			{
				action();
			}

			if (IsConnected && Time.realtimeSinceStartup >= nextPingTime)
			{
				// OnOpen sets nextPingTime to 0, so the first ping goes out on the first update
				// after opening.
				nextPingTime = Time.realtimeSinceStartup + PING_INTERVAL;

				JSONObject ping = new JSONObject();
				ping.AddField("time", Environment.TickCount);
				Send(PING_MESSAGE_TYPE, ping);
			}
		}

		protected virtual void OnPing(PrimusEvent ev)
		{
		}

		private void Update()
		{
			OnUpdate();
		}

		private void OnDestroy()
		{
			Close();
		}

		private void OnLoginSucceeded(User user)
		{
			// Stored before Connect, which puts the token in the socket address.
			sessionToken = user.token;
			PrimusClientEventManager.DispatchLoginResult(true, user.token);
			Connect();
		}

		private void OnLoginFailed(Exception exception)
		{
			PrimusClientEventManager.DispatchLoginResult(false, exception.Message);
			FailConnecting(exception);
		}

		private void FailConnecting(Exception exception)
		{
			clientActive = false;
			PrimusClientEventManager.DispatchConnected(false, exception.Message);

			// Taken and cleared first, so the promise is settled only once.
			Promise promise = connectPromise;
			connectPromise = null;
			if (promise != null)
			{
				promise.Reject(exception);
			}
		}

		private void Send(int type, JSONObject data)
		{
			JSONObject frame = new JSONObject();
			frame.AddField("type", type);
			frame.AddField("data", data);
			// Callers check IsConnected first or run from OnOpen, because connection must not be
			// null here.
			connection.Send(frame.ToString());
		}

		private void OnOpen(SocketConnection socket)
		{
			if (socket != connection)
			{
				return;
			}

			wasConnected = true;
			reconnectAttempts = 0;
			nextPingTime = 0f;

			for (int i = 0; i < pendingMessages.Count; i++)
			{
				DateTime expiresAt = pendingMessages[i].Value;
				// A message queued with an expiry 10 seconds ahead is sent if the socket opens
				// within those 10 seconds and dropped after that.
				if (expiresAt == default(DateTime) || DateTime.Now < expiresAt)
				{
					Send(pendingMessages[i].Key.MessageTypeID, pendingMessages[i].Key.Data);
				}
			}
			pendingMessages.Clear();

			DispatchPrimusEvent(PrimusEventType.CONNECT, new PrimusEvent(null));
			PrimusClientEventManager.DispatchConnected(true, string.Empty);

			// Only the first open after Authenticate finds a promise; on reconnects the field is
			// already null.
			Promise promise = connectPromise;
			connectPromise = null;
			if (promise != null)
			{
				promise.Resolve();
			}
		}

		private void OnMessage(SocketConnection socket, string text)
		{
			if (socket != connection)
			{
				return;
			}

			JSONObject frame = JSONObject.Create(text);
			int type = (int)frame["type"].n;
			JSONObject data = frame.HasField("data") ? frame["data"] : new JSONObject();

			if (type == PING_MESSAGE_TYPE)
			{
				// The server echoes the TickCount it was sent: sent at 1000 and received at 1080
				// gives a latency of 80 ms.
				latency = Environment.TickCount - (int)data["time"].n;
				OnPing(new PrimusEvent(new JSONObject(latency)));
				return;
			}

			if (type == ERROR_MESSAGE_TYPE)
			{
				PrimusClientEventManager.DispatchError((int)data["code"].n, data.HasField("message") ? data["message"].str : string.Empty);
				return;
			}

			List<Action<SocketEvent>> callbacks;
			if (!messageCallbacks.TryGetValue(type, out callbacks))
			{
				return;
			}

			SocketEvent socketEvent = new SocketEvent(type, data);
			// A copy is iterated so that callbacks may call On or Off while they are being
			// dispatched.
			foreach (Action<SocketEvent> callback in callbacks.ToArray())
			{
				callback(socketEvent);
			}
		}

		private void OnClose(SocketConnection socket, string error)
		{
			if (socket != connection)
			{
				return;
			}

			// Cleared so that IsConnected is false and Emit queues messages until the next open.
			connection = null;
			if (!clientActive)
			{
				return;
			}

			// The socket never opened, so the connect is failed instead of retried.
			if (!wasConnected)
			{
				FailConnecting(new RequestException(ErrorCode.AUTH_FAILED, StatusCode.REFUSED_CONNECTION, error));
				return;
			}

			// DISCONNECT is dispatched only for the first close in a run of retries.
			if (reconnectAttempts == 0)
			{
				DispatchPrimusEvent(PrimusEventType.DISCONNECT, new PrimusEvent(null));
			}

			// Up to three retries, 2 seconds apart. Each retry whose socket closes again returns
			// here with a higher count, and the close after the third retry dispatches
			// RECONNECT_END and resets the count.
			if (reconnectAttempts < RECONNECT_ATTEMPTS)
			{
				reconnectAttempts++;
				Routine.WaitForSeconds(RECONNECT_DELAY, Connect);
				return;
			}

			reconnectAttempts = 0;
			DispatchPrimusEvent(PrimusEventType.RECONNECT_END, new PrimusEvent(null));
		}

		private void DispatchPrimusEvent(PrimusEventType type, PrimusEvent primusEvent)
		{
			List<Action<PrimusEvent>> callbacks;
			if (!primusEventCallbacks.TryGetValue(type, out callbacks))
			{
				return;
			}

			foreach (Action<PrimusEvent> callback in callbacks.ToArray())
			{
				callback(primusEvent);
			}
		}
	}
}
