namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// The indices by which a move is named to the server: the card's place in the options and the target's place in that card's targets.
	/// </summary>
	public class OptionIndex
	{
		private int cardIndex;
		private int targetIndex;

		/// <summary>
		/// Either index is -1 when the card or target was not found among the options.
		/// </summary>
		public OptionIndex(int cardIndex, int targetIndex)
		{
			this.cardIndex = cardIndex;
			this.targetIndex = targetIndex;
		}

		public int CardIndex
		{
			get { return cardIndex; }
		}

		public int TargetIndex
		{
			get { return targetIndex; }
		}
	}
}
