/*
 * Message-data enum naming what a modifier filters on: Kingdom or UnitType.
 */
namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
	public enum ModifierFilter
	{
		Kingdom,
		UnitType
	}
}
