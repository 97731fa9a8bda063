/*
 * Victory reward with Amount 1, no ad upgrade and no visuals.
 */
namespace Pelsara.Mirage.Rewards
{
	public class VictoryReward : Reward
	{
		public VictoryReward() : base(1, false)
		{
		}

		public override RewardType RewardType
		{
			get { return RewardType.Victory; }
		}
	}
}
