/*
 * Which side a player is on: none, local or remote.
 */
namespace Pelsara.Mirage.Configs.Players
{
	public enum PlayerType
	{
		None,
		LocalPlayer,
		RemotePlayer
	}
}
