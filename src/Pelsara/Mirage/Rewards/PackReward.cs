/*
 * Pack reward made of a pack id, the cards it holds and an amount. Its visuals are the prefab at
 * Rewards/PackRewards/ followed by the pack id, which the base class loads.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Rewards
{
	public class PackReward : Reward
	{
		private string packId;
		private List<CardReward> content;

		public PackReward(string packId, List<CardReward> content, int amount, bool hasAdUpgrade) : base(amount, hasAdUpgrade)
		{
			this.packId = packId;
			this.content = content;
		}

		/// <summary>
		/// The chest data goes unused; the card count becomes Amount and the ad upgrade is off.
		/// </summary>
		public PackReward(string packId, List<CardReward> content, ChestConfigData chest, int cardsAmount) : this(packId, content, cardsAmount, false)
		{
		}

		public string PackId
		{
			get { return packId; }
		}

		public List<CardReward> Content
		{
			get { return content; }
		}

		public override RewardType RewardType
		{
			get { return RewardType.Pack; }
		}

		protected override string VisualsId
		{
			get { return "PackRewards/" + packId; }
		}
	}
}
