/*
 * Handles the SHOP_USER_PRODUCTS message by passing the whole message to
 * MessageDataUtility.ParseShopProducts, which fills three outputs: card offers, updated timed
 * products and purchased consumable ids. Unlike the other listeners here, it takes its success
 * flag from that call, so a false result there is passed back unchanged.
 */
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Shop
{
    public class ReceiveUserProductsListener : ServerMessageListener<MessageReceiveUserProducts, CardOffer[], IProduct[], string[]>
    {
        protected override SocketReceiveMessageType socketMessageType
        {
            get { return SocketReceiveMessageType.SHOP_USER_PRODUCTS; }
        }

        protected override bool ParseMessage(MessageReceiveUserProducts message, out CardOffer[] userProducts, 
            out IProduct[] updatedTimedProducts, out string[] purchasedConsumableIds)
        {
            return MessageDataUtility.ParseShopProducts(message, out userProducts, out updatedTimedProducts, out purchasedConsumableIds);
        }
    }
}
