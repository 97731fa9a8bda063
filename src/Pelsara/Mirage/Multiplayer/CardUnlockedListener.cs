/*
 * Turns a CARD_UNLOCKED message into a single user data update built from its level, resources and
 * cards; unlike fusion there is no separate card update, and parsing always reports success.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
	public class CardUnlockedListener : ServerMessageListener<MessageReceiveCardUnlocked, UserDataUpdate>
	{
		protected override SocketReceiveMessageType socketMessageType
		{
			get
			{
				return SocketReceiveMessageType.CARD_UNLOCKED;
			}
		}

		protected override bool ParseMessage(MessageReceiveCardUnlocked message, out UserDataUpdate userDataUpdate)
		{
			userDataUpdate = MessageDataUtility.ParseRewardsData(null, message.level, message.resources, message.cards, null);
			return true;
		}
	}
}
