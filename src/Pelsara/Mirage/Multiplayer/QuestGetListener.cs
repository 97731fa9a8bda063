/*
 * Passes the quest array from a quest get message through unchanged, reporting failure with an
 * empty array when the message has no quests.
 */
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Multiplayer
{
    public class QuestGetListener : ServerMessageListener<MessageReceiveQuestGet, int[]>
    {
        protected override SocketReceiveMessageType socketMessageType => SocketReceiveMessageType.QUEST_GET;

        protected override bool ParseMessage(MessageReceiveQuestGet message, out int[] obj)
        {
            obj = new int[0];

            if(message.quests == null)
            {
                return false;
            }

            obj = message.quests;

            return true;
        }
    }
}
