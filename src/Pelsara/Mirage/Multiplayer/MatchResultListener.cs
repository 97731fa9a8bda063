/*
 * Converts a MATCH_RESULT message into MatchResultData holding parsed game results, options, a
 * finished flag and the echoed request id. The echo lets a caller pair this result with the
 * SendMatchMessage whose request id it sent.
 */
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using System.Collections.Generic;

namespace Pelsara.Mirage.Multiplayer
{
	/// <summary>
	/// All four values are set once in the constructor and are read-only from outside the class.
	/// </summary>
	public class MatchResultData
	{
		public Options Options { get; private set; }

		public List<GameResult> GameResults { get; private set; }

		public bool DidMatchFinish { get; private set; }

		public string RequestId { get; private set; }

		public MatchResultData(Options options, List<GameResult> gameResults, bool matchFinished, string requestId)
		{
			Options = options;
			GameResults = gameResults;
			DidMatchFinish = matchFinished;
			RequestId = requestId;
		}
	}
	public class MatchResultListener : ServerMessageListener<MessageReceiveMatchResult, MatchResultData>
	{
		protected override SocketReceiveMessageType socketMessageType
		{
			get
			{
				return SocketReceiveMessageType.MATCH_RESULT;
			}
		}

		protected override bool ParseMessage(MessageReceiveMatchResult message, out MatchResultData matchResultData)
		{
			List<GameResult> gameResults = MessageDataUtility.ParseGameResultData(message.gameResults);
			Options options = MessageDataUtility.ParseOptionsData(message.options);
			// The match counts as finished whenever matchResults is present at all, whatever it
			// holds.
			bool matchFinished = message.matchResults != null;
			matchResultData = new MatchResultData(options, gameResults, matchFinished, message.echo);
			return true;
		}
	}
}
