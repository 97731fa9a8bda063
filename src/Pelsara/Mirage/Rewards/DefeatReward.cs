/*
 * Defeat reward with Amount 1 and no ad upgrade; it sets no VisualsId, so GetVisuals returns null.
 */
namespace Pelsara.Mirage.Rewards
{
	public class DefeatReward : Reward
	{
		public DefeatReward() : base(1, false)
		{
		}

		public override RewardType RewardType
		{
			get { return RewardType.Defeat; }
		}
	}
}
