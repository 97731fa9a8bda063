/*
 * Acknowledges a matchmaking start message: the payload is never read, and the listener always
 * reports true.
 */
using UnityEngine;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
    public class ReceiveMatchmakingStartedListener : ServerMessageListener<MessageReceiveMatchmakingStarted, bool>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCHMAKING_START;

        protected override bool ParseMessage(MessageReceiveMatchmakingStarted message, out bool succes)
        {
            succes = true;
            return true;
        }
    }
}
