/*
 * Pairs a CardTemplate with a settable level and experience. Most properties forward to the
 * template. Mana cost, ability and target experience are computed from the current level on every
 * read, so changing Level changes them at once.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.General;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;

namespace Pelsara.Mirage.Client.Cards
{
	public class CollectionCard : ICardName, IVisualizableAsCard
	{
		protected int level;
		private CardTemplate cardTemplate;
		private int currentExperience;

		public CollectionCard(CardTemplate cardTemplate, int level)
		{
			this.cardTemplate = cardTemplate;
			this.level = level;
		}

		public CardTemplate CardTemplate
		{
			get
			{
				return cardTemplate;
			}
		}

		public string Id
		{
			get
			{
				return cardTemplate.Id;
			}
		}

		/// <summary>
		/// Same value as Id; both read the template id.
		/// </summary>
		public string CardId
		{
			get
			{
				return cardTemplate.Id;
			}
		}

		public int Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		public int CurrentExperience
		{
			get
			{
				return currentExperience;
			}
			set
			{
				currentExperience = value;
			}
		}

		public int TargetExperience
		{
			get
			{
				return GeneralConfig.GetTargetExperience(Rarity, level);
			}
		}

		public float ExperienceProgress
		{
			get
			{
				// Dividing by at least 1 keeps a target of 0 from causing a division by zero. For
				// example, 30 toward 120 gives 0.25 and 30 toward 0 gives 30; nothing caps
				// progress at 1.
				return (float)currentExperience / Mathf.Max(TargetExperience, 1);
			}
		}

		public string LocalizationKey
		{
			get
			{
				return cardTemplate.LocalizationKey;
			}
		}

		public string CardName
		{
			get
			{
				return cardTemplate.CardName;
			}
		}

		public CardType CardType
		{
			get
			{
				return cardTemplate.CardType;
			}
		}

		public Rarity Rarity
		{
			get
			{
				return cardTemplate.Rarity;
			}
		}

		public Kingdom Kingdom
		{
			get
			{
				return cardTemplate.Kingdom;
			}
		}

		public int ManaCost
		{
			get
			{
				return cardTemplate.GetManaCost(level);
			}
		}

		public Ability Ability
		{
			get
			{
				return cardTemplate.GetAbility(level);
			}
		}

		public CardVisualsDataItem Visuals
		{
			get
			{
				return cardTemplate.Visuals;
			}
		}
	}
}
