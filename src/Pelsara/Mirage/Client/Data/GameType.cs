/*
 * The kinds of match a user can choose for the next match.
 */
namespace Pelsara.Mirage.Client.Data
{
	public enum GameType
	{
		Campaign,
		Ranked,
		Casual,
		Trials
	}
}
