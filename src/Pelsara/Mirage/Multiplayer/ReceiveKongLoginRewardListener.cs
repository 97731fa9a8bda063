/*
 * Turns a KONG_LOGIN_REWARD message into a UserDataUpdate through ParseRewardsData with all five
 * reward parts of the message, and always reports success.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Multiplayer
{
    public class ReceiveKongLoginRewardListener : ServerMessageListener<ReceivedRewardsData, UserDataUpdate>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.KONG_LOGIN_REWARD;

        protected override bool ParseMessage(ReceivedRewardsData message, out UserDataUpdate data)
        {
            data = MessageDataUtility.ParseRewardsData(message.trophies, message.level, message.resources, message.cards, message.chests);
            return true;
        }
    }
}
