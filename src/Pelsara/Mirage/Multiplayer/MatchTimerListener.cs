/*
 * Listens to the same MATCH_RESULT message as MatchResultListener but extracts only the turn
 * deadline and the id of the player whose turn started. The static ActivePlayerId keeps the last
 * id seen, so a result with no TurnStarted repeats the previous player.
 */
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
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

		internal static string ActivePlayerId;

		protected override bool ParseMessage(MessageReceiveMatchResult message, out DateTime turnEndsAt, out string activePlayerId)
		{
			// A zero timestamp yields default(DateTime) as the no-deadline value instead of being
			// converted.
			turnEndsAt = message.turnEndsAt == 0 ? default(DateTime) : message.turnEndsAt.FromUnixTimestamp();
			activePlayerId = ActivePlayerId = FindTurnStartedPlayerId(message.gameResults) ?? ActivePlayerId;
			return true;
		}

		/// <summary>
		/// Walks results in order and recurses into nested lists, so the last TurnStarted wins: for
		/// [TurnStarted(a), [TurnStarted(b)]] it returns b, and null when the list is null or holds
		/// none.
		/// </summary>
		private static string FindTurnStartedPlayerId(GameResultListData gameResults)
		{
			string playerId = null;
			for (int i = 0; gameResults != null && i < gameResults.gameResults.Count; i++)
			{
				GameResultData result = gameResults.gameResults[i];
				if (result is GameResultListData)
				{
					playerId = FindTurnStartedPlayerId((GameResultListData)result) ?? playerId;
				}
				else if (result.constructor.DeclaringType == typeof(TurnStarted))
				{
					playerId = (string)result.parameterValues[0];
				}
			}
			return playerId;
		}
	}
}
