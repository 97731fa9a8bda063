/*
 * Handles a store purchase reply. Its nested rewards block is converted into a UserDataUpdate with
 * the same ParseRewardsData call used for shop buys, then bundled with the message's product id
 * array.
 */
using System;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Shop
{
    public class ReceiveStoreItemListener : ServerMessageListener<StoreItemData, ReceiveStoreItemData>
    {
        protected override SocketReceiveMessageType socketMessageType { get { return SocketReceiveMessageType.STORE_PURCHASE; } }

        protected override bool ParseMessage(StoreItemData message, out ReceiveStoreItemData data)           
        {
            //Build UserDataUpdate object for parsed rewards
            UserDataUpdate userDataUpdate = MessageDataUtility.ParseRewardsData(message.rewards.trophies,
                message.rewards.level, message.rewards.resources, message.rewards.cards, message.rewards.chests);

            data = new ReceiveStoreItemData();
            data.userDataUpdate = userDataUpdate;
            data.products = message.products;

            return true;
        }
    }

    /// <summary>
    /// Result handed on for a store purchase: the product ids exactly as the message sent them,
    /// plus the rewards already converted.
    /// </summary>
    public class ReceiveStoreItemData
    {
        public String[] products;
        public UserDataUpdate userDataUpdate;
    }
}
