using Pelsara.Mirage.Multiplayer.Socket.Messages;
using System;

namespace Pelsara.Mirage.Multiplayer
{
	public class MatchTimerListener : ServerMessageListener<MessageReceiveMatchResult, DateTime, string>
	{
		protected override SocketReceiveMessageType socketMessageType
		{
			get
			{
				return SocketReceiveMessageType.MATCH_RESULT;
			}
		}
	}
}
