/*
 * Extracts a context string and a UserDataUpdate from a player game info message, using the nested
 * rewards block of the message's rewards object.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
    public class ReceivePlayerGameInfoListener : ServerMessageListener<MessageReceivePlayerGameInfo, string, UserDataUpdate>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.PLAYER_GAME_INFO;

        protected override bool ParseMessage(MessageReceivePlayerGameInfo message, out string context, out UserDataUpdate userDataUpdate)
        {
            // Both outputs start as null, so a message without rewards yields nulls and reports
            // failure.
            context = null;
            userDataUpdate = null;

            if (message.rewards == null)
            {
                return false;
            }

            context = message.rewards.context;
            userDataUpdate = MessageDataUtility.ParseRewardsData(message.rewards.rewards.trophies, message.rewards.rewards.level, message.rewards.rewards.resources, message.rewards.rewards.cards, message.rewards.rewards.chests);

            return true;
        }
    }
}
