/*
 * Fans out each socket message type to any number of callbacks. The first subscription for a type
 * registers one handler with the socket client, and that handler loops over a shared list; later
 * subscriptions only append to that list. Each callback is wrapped so the incoming object is cast
 * to its TMessage with `as`, so a mismatched type arrives as null.
 */
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer {
	public static class MessageTypeListenerRegistry {
		private static ServiceReference<GamePrimusClient> socketClient;
		private static Dictionary<SocketReceiveMessageType, List<Action<object>>> subscriptions = new Dictionary<SocketReceiveMessageType, List<Action<object>>>();

		public static void Subscribe<TMessage> (SocketReceiveMessageType messageType, Action<TMessage> callback)
			where TMessage : class
		{
			List<Action<object>> subscriptionsForMessage;
			if (!subscriptions.TryGetValue(messageType, out subscriptionsForMessage)) {
				subscriptionsForMessage = new List<Action<object>>();
				// The handler closes over the list itself rather than a copy, so callbacks added
				// after this registration are still reached.
				socketClient.Reference.On<TMessage>((int)messageType, (message) => {
                    for (int i = 0; i < subscriptionsForMessage.Count; i++) {
						subscriptionsForMessage[i].Invoke(message);
                    }
                });
				subscriptions[messageType] = subscriptionsForMessage;
			}
			subscriptionsForMessage.Add(((message) => {
				callback(message as TMessage);
			}));
		}
	}
	
}
