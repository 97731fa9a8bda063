/*
 * Quest kinds in message data: DAILY, HEROIC and UNIQUE.
 */
namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
	public enum QuestType
	{
		DAILY,
		HEROIC,
		UNIQUE
	}
}
