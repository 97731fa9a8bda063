/*
 * Turns the SHOP_BUY reply into a UserDataUpdate by passing the message's trophies, level,
 * resources, cards and chests to MessageDataUtility.ParseRewardsData. It reports success whenever
 * that call returns.
 */
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Shop
{
    public class ReceiveShopItemListener : ServerMessageListener<ReceivedRewardsData, UserDataUpdate>
    {
        protected override SocketReceiveMessageType socketMessageType { get { return SocketReceiveMessageType.SHOP_BUY; } }

        protected override bool ParseMessage(ReceivedRewardsData message, out UserDataUpdate userDataUpdate)
        {
            userDataUpdate = MessageDataUtility.ParseRewardsData(message.trophies, message.level, message.resources, message.cards, message.chests);
            return true;
        }
    }
}
