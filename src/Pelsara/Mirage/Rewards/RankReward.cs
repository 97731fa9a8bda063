/*
 * Trophy change as a reward; Amount is new minus old, so 120 to 150 gives 30 and a loss gives a
 * negative amount.
 */
namespace Pelsara.Mirage.Rewards
{
	public class RankReward : Reward
	{
		private int oldTrophyCount;
		private int newTrophyCount;

		public RankReward(int oldTrophyCount, int newTrophyCount) : base(newTrophyCount - oldTrophyCount, false)
		{
			this.oldTrophyCount = oldTrophyCount;
			this.newTrophyCount = newTrophyCount;
		}

		public int OldTrophyCount
		{
			get { return oldTrophyCount; }
		}

		public int NewTrophyCount
		{
			get { return newTrophyCount; }
		}

		public override RewardType RewardType
		{
			get { return RewardType.Rank; }
		}
	}
}
