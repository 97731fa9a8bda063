namespace Pelsara.Mirage.UI.Windows.Collection
{
	/// <summary>
	/// Sort keys for the sorting dropdown and for ordering deck cards.
	/// </summary>
	public enum CardElement
	{
		Type,
		Name,
		Cost,
		Speed,
		Power,
		Level
	}
}
