/*
 * Card reward for one card template. The id is fixed at construction, while CardTemplate and the
 * visuals are looked up through service references only when asked for. The visuals come from
 * VisualsManager instead of the base class's Resources prefab, and ReleaseVisuals hands them back
 * to it.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;

namespace Pelsara.Mirage.Rewards
{
	public class CardReward : Reward
	{
		private string templateId;
		private bool newCard;
		private CardVisuals cardVisuals;

		private ServiceReference<ICardConfigManager> cardConfigManager;
		private ServiceReference<ICardCollectionManager> cardCollectionManager;
		private ServiceReference<VisualsManager> visualsManager;

		public CardReward(string templateId) : base(1, false)
		{
			this.templateId = templateId;
		}

		public CardReward(string templateId, int amount, bool hasAdUpgrade) : base(amount, hasAdUpgrade)
		{
			this.templateId = templateId;
			// NewCard is true when the collection lacks the template at the moment the reward is
			// made; the one-argument constructor leaves it false.
			newCard = !cardCollectionManager.Reference.Contains(templateId);
		}

		public string TemplateId
		{
			get { return templateId; }
		}

		public CardTemplate CardTemplate
		{
			get { return cardConfigManager.Reference.GetCardTemplate(templateId); }
		}

		public bool NewCard
		{
			get { return newCard; }
		}

		public override RewardType RewardType
		{
			get { return RewardType.Cards; }
		}

		public override GameObject GetVisuals()
		{
			if (cardVisuals == null)
			{
				// Fetched once and reused until ReleaseVisuals returns it to VisualsManager.
				cardVisuals = visualsManager.Reference.GetCardVisuals(CardTemplate.GetCollectionCard(1));
			}

			return cardVisuals.gameObject;
		}

		public override void ReleaseVisuals()
		{
			if (cardVisuals != null)
			{
				visualsManager.Reference.ReleaseCardVisuals(cardVisuals);
				cardVisuals = null;
			}
		}
	}
}
