/*
 * Turns a receive-cards message into a UserDataUpdate by passing trophies, level, resources, cards
 * and chests to ParseRewardsData; it performs no null check and always reports success.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Multiplayer
{
    public class ReceiveCardsListener : ServerMessageListener<ReceivedRewardsData, UserDataUpdate>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.RECEIVE_CARDS;

        protected override bool ParseMessage(ReceivedRewardsData message, out UserDataUpdate userDataUpdate)
        {
            userDataUpdate = MessageDataUtility.ParseRewardsData(message.trophies, message.level, message.resources, message.cards, message.chests);

            return true;
        }
    }

}
