/*
 * Turns an ad reward message into a UserDataUpdate by passing its trophies, level, resources,
 * cards and chests straight to ParseRewardsData, and always reports success.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Multiplayer
{
    public class ReceiveAdRewardListener : ServerMessageListener<ReceivedRewardsData, UserDataUpdate>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.AD_REWARD;

        protected override bool ParseMessage(ReceivedRewardsData message, out UserDataUpdate data)
        {
            data = MessageDataUtility.ParseRewardsData(message.trophies, message.level, message.resources, message.cards, message.chests);
            return true;
        }
    }
}
