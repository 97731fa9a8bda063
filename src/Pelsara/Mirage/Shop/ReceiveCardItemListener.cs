/*
 * Turns a shop card purchase response into a UserDataUpdate through ParseRewardsData, passing null
 * for trophies and chests, so only level, resources and cards feed the update.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Shop
{
    public class ReceiveCardItemListener : Multiplayer.ServerMessageListener<Multiplayer.Socket.MessageData.ShopItemData, Multiplayer.UserDataUpdate>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.SHOP_BUY_CARD;

        protected override bool ParseMessage(Multiplayer.Socket.MessageData.ShopItemData message, out Multiplayer.UserDataUpdate userDataUpdate)
        {
            userDataUpdate = Multiplayer.Socket.Messages.MessageDataUtility.ParseRewardsData(null, message.level, message.resources, message.cards, null);
            return true;
        }
    }
}
