/*
 * Turns a MATCH_RESUME message into MatchStartData built from the parsed match state and options,
 * with a result list of a GameResumed entry followed by a TurnStarted for the player marked
 * active.
 */
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using System.Collections.Generic;

namespace Pelsara.Mirage.Multiplayer
{
	public class MatchResumeListener : ServerMessageListener<MessageReceiveMatchResume, MatchStartData>
	{
		protected override SocketReceiveMessageType socketMessageType
		{
			get
			{
				return SocketReceiveMessageType.MATCH_RESUME;
			}
		}

		protected override bool ParseMessage(MessageReceiveMatchResume message, out MatchStartData matchStartData)
		{
			matchStartData = null;
			// Find returns the first player with isActive set, and that player's uid becomes the
			// owner of the started turn.
			matchStartData = new MatchStartData(MessageDataUtility.ParseMatchStateData(message.matchState), MessageDataUtility.ParseOptionsData(message.options), new List<GameResult>
			{
				new GameResumed(),
				new TurnStarted(message.matchState.players.Find((Socket.MessageData.PlayerData pd) => pd.isActive).uid)
			});
			return true;
		}
	}
}
