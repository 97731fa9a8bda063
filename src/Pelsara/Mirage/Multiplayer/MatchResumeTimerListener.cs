/*
 * Two listeners turn match start and match resume messages into a turn deadline and the active
 * player's id. Each also writes that id into the static MatchTimerListener.ActivePlayerId, so
 * parsing either message updates shared state as well as producing its outputs. A zero timestamp
 * becomes default(DateTime).
 */
using System;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Multiplayer
{
    public class MatchStartTimerListener : ServerMessageListener<MessageReceiveMatchStart, DateTime, string>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCH_START;

        protected override bool ParseMessage(MessageReceiveMatchStart message, out DateTime turnEndsAt, out string activePlayerId)
        {
            // A turnEndsAt of 0 means no deadline and maps to default(DateTime), not to the Unix
            // epoch.
            turnEndsAt = message.turnEndsAt == 0 ? default(DateTime) : message.turnEndsAt.FromUnixTimestamp();
            // Uses the isActive player in matchState when matchState is present; only when it is
            // null does it fall back to state.activePlayerUserid.
            activePlayerId = MatchTimerListener.ActivePlayerId = message.matchState != null ? message.matchState.players.Find(p => p.isActive)?.uid : message.state?.activePlayerUserid;
            return true;
        }
    }

    public class MatchResumeTimerListener : ServerMessageListener<MessageReceiveMatchResume, DateTime, string>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCH_RESUME;

        protected override bool ParseMessage(MessageReceiveMatchResume message, out DateTime turnEndsAt, out string activePlayerId)
        {
            turnEndsAt = message.turnEndsAt == 0 ? default(DateTime) : message.turnEndsAt.FromUnixTimestamp();
            // Unlike the start message, there is no state fallback here; the id comes only from
            // the isActive player in matchState.
            activePlayerId = MatchTimerListener.ActivePlayerId = message.matchState.players.Find(p => p.isActive)?.uid;
            return true;
        }
    }
}
