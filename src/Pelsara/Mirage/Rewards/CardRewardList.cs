/*
 * Bundles several card rewards into one Cards reward whose Amount is the list's count at
 * construction; the list is kept as passed.
 */
using System.Collections.Generic;

namespace Pelsara.Mirage.Rewards
{
	public class CardRewardList : Reward
	{
		private List<CardReward> cardRewards;

		public CardRewardList(List<CardReward> cardRewards) : base(cardRewards.Count, false)
		{
			this.cardRewards = cardRewards;
		}

		public List<CardReward> CardRewards
		{
			get { return cardRewards; }
		}

		public override RewardType RewardType
		{
			get { return RewardType.Cards; }
		}
	}
}
