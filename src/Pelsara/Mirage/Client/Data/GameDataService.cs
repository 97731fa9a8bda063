using UnityEngine;

namespace Pelsara.Mirage.Client.Data
{
	/// <summary>
	/// What the user chose for the next match: its mode and deck. The deck choice is kept between sessions.
	/// </summary>
	public class GameDataService
	{
		private const string SelectedDeckKey = "SelectedDeckID";

		// Until the user chooses, as for a match resumed after a restart (offered only once the tutorial campaign is done): not a campaign stage.
		private GameType gameType = GameType.Casual;

		public GameType GameType
		{
			get { return gameType; }
			set { gameType = value; }
		}

		public string SelectedDeckID
		{
			get { return PlayerPrefs.GetString(SelectedDeckKey, null); }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					PlayerPrefs.DeleteKey(SelectedDeckKey);
					return;
				}
				PlayerPrefs.SetString(SelectedDeckKey, value);
			}
		}
	}
}
