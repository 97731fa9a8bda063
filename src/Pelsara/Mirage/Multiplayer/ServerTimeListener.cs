/*
 * Turns a server-time socket message into a DateTime by parsing its time text as an unsigned
 * number and converting it through FromUnixTimestamp. Text that is not a valid number makes
 * ulong.Parse throw instead of returning false.
 */
using System;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
    public class ServerTimeListener : ServerMessageListener<MessageReceiveServerTime, DateTime>
    {
        protected override SocketReceiveMessageType socketMessageType { get { return SocketReceiveMessageType.SERVER_TIME; } }

        protected override bool ParseMessage(MessageReceiveServerTime message, out DateTime timeStamp)
        {
            timeStamp = ulong.Parse(message.time).FromUnixTimestamp();
            return true;
        }
    }
}
