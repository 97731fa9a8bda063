/*
 * Message-data enum with two modifier effect kinds: Modify and Set.
 */
namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
	public enum ModifierEffect
	{
		Modify,
		Set
	}
}
