using System;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Multiplayer
{
    public class MatchStartTimerListener : ServerMessageListener<MessageReceiveMatchStart, DateTime, string>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCH_START;
    }

    public class MatchResumeTimerListener : ServerMessageListener<MessageReceiveMatchResume, DateTime, string>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCH_RESUME;
    }
}
