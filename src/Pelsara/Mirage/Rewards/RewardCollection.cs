/*
 * Turns reward config data into three lists: a pack reward per chest, a resource reward per
 * resource entry and a card reward per card id. A null config gives three empty lists.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;

namespace Pelsara.Mirage.Rewards
{
	public class RewardCollection
	{
		private List<CardReward> cardRewards = new List<CardReward>();
		private List<PackReward> packRewards = new List<PackReward>();
		private List<ResourceReward> resourceRewards = new List<ResourceReward>();

		public RewardCollection(RewardConfigData config)
		{
			if (config == null)
			{
				return;
			}

			foreach (KeyValuePair<string, ChestConfigData> chest in config.chests)
			{
				// Packs start with no cards, and the chest's cardsAmount becomes Amount.
				packRewards.Add(new PackReward(chest.Key, new List<CardReward>(), chest.Value, chest.Value.cardsAmount));
			}

			foreach (KeyValuePair<string, int> resource in config.resources)
			{
				resourceRewards.Add(new ResourceReward(resource.Key, resource.Value));
			}

			for (int i = 0; i < config.cards.Length; i++)
			{
				// Card rewards made from config have Amount 1 and NewCard false.
				cardRewards.Add(new CardReward(config.cards[i]));
			}
		}

		public List<CardReward> CardRewards
		{
			get { return cardRewards; }
		}

		public List<PackReward> PackRewards
		{
			get { return packRewards; }
		}

		public List<ResourceReward> ResourceRewards
		{
			get { return resourceRewards; }
		}
	}
}
