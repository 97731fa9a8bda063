/*
 * Game result giving a player's new maximum mana value. The player is resolved by id, and the
 * value is stored exactly as passed.
 */
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("MaxManaChangedResult")]
    public class MaxManaChanged : GameResult, IPlayerResult
    {
		private Player player;
		private int newValue;

		public MaxManaChanged(string playerId, int newValue)
        {
			player = ClientModel<Player>.FromId(playerId);
			this.newValue = newValue;
        }

		public Player Player
		{
			get { return player; }
		}

		public int NewValue
		{
			get { return newValue; }
		}
    }
}
