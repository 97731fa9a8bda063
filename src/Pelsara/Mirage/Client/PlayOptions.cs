using System.Collections.Generic;

namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// A card the server allows to be played, with the ids of the tiles it may target.
	/// </summary>
	public class PlayOptions
	{
		private string cardId;
		private List<string> targets;

		public PlayOptions(string cardId, List<string> targets)
		{
			this.cardId = cardId;
			// Empty when the card takes no target; it may then be played at any tile.
			this.targets = targets;
		}

		public string CardId
		{
			get { return cardId; }
		}

		public List<string> Targets
		{
			get { return targets; }
		}
	}
}
