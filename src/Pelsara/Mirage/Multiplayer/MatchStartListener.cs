/*
 * Converts a match start message into MatchStartData holding the parsed match state, the options
 * and the game results, all produced by MessageDataUtility. The match state comes from
 * ParseOldMatchStateData when the message carries state, and from ParseMatchStateData otherwise.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
    /// <summary>
    /// Values are set once in the constructor and are read-only from outside.
    /// </summary>
    public class MatchStartData
    {
        public MatchStartData(MatchState matchState, Options options, List<GameResult> gameResults)
        {
            MatchState = matchState;
            Options = options;
            this.gameResults = gameResults;
        }

        public MatchState MatchState { get; private set; }
        public Options Options { get; private set; }
        public List<GameResult> gameResults { get; private set; }
    }

    public class MatchStartListener : ServerMessageListener<MessageReceiveMatchStart, MatchStartData>
    {
        private ServiceReference<MultiplayerService> multiplayerService;

        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.MATCH_START;

        protected override bool ParseMessage(MessageReceiveMatchStart message, out MatchStartData matchStartData)
        {
            MatchState matchState;
            // When state is present it takes priority over matchState; the timer listener for the
            // same message prefers matchState instead.
            if (message.state != null)
            {
                matchState = MessageDataUtility.ParseOldMatchStateData(message.state);
            }
            else
            {
                matchState = MessageDataUtility.ParseMatchStateData(message.matchState);
            }
            List<GameResult> gameResults = MessageDataUtility.ParseGameResultData(message.gameResults);
            Options options = MessageDataUtility.ParseOptionsData(message.options);
            matchStartData = new MatchStartData(matchState, options, gameResults);
            return true;
        }
    }
}
