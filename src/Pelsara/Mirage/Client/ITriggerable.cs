namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// A model whose ability can be triggered: a card or a piece on the board.
	/// </summary>
	public interface ITriggerable
	{
	}
}
