/*
 * Handles DECK_CREATED by passing on only the new deck's id string from the message; parsing
 * always reports success.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Pelsara.Mirage.Multiplayer
{
	public class DeckCreateListener : ServerMessageListener<MessageReceiveDeckCreate, string>
	{
		protected override SocketReceiveMessageType socketMessageType
		{
			get
			{
				return SocketReceiveMessageType.DECK_CREATED;
			}
		}

		protected override bool ParseMessage(MessageReceiveDeckCreate message, out string obj)
		{
			obj = message.deckId;
			return true;
		}
	}
}
