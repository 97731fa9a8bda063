/*
 * Acknowledges a matchmaking cancel message: the payload is never read, and the listener always
 * reports true.
 */
using UnityEngine;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
    public class ReceiveMatchmakingCancelledListener : ServerMessageListener<MessageReceiveMatchmakingCancelled, bool>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCHMAKING_CANCEL;

        protected override bool ParseMessage(MessageReceiveMatchmakingCancelled message, out bool succes)
        {
            succes = true;
            return true;
        }
    }
}
