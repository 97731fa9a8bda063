/*
 * Turns a CARD_FUSED message into two updates: one with the fused card's id, experience and level,
 * and user data built from the message's level and resources, with null for the other reward
 * parts.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
	public class CardFusedListener : ServerMessageListener<MessageReceiveCardFused, CardDataUpdate, UserDataUpdate>
	{
		protected override SocketReceiveMessageType socketMessageType
		{
			get
			{
				return SocketReceiveMessageType.CARD_FUSED;
			}
		}

		protected override bool ParseMessage(MessageReceiveCardFused message, out CardDataUpdate cardDataUpdate, out UserDataUpdate userDataUpdate)
		{
			cardDataUpdate = new CardDataUpdate(message.card.cardId, message.card.exp, message.card.level);
			userDataUpdate = MessageDataUtility.ParseRewardsData(null, message.level, message.resources, null, null);
			return true;
		}
	}
}
