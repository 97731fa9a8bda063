/*
 * Inspector-set visual data for a kind of card: small and big background sprites, the pool type
 * used for its tile object, an ability trigger type and a list of ability effect result tasks.
 * Each is exposed as a read-only property over its serialized field. Two static properties fetch
 * the entries named NoHeroCardData and NoBuildingCardData through the framework's Enum registry.
 */
using System.Collections.Generic;
using Pelsara.Framework.Enums;
using Pelsara.Framework.ResourceAssets.Types;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class CardVisualsDataItem : EnumItem
	{
		[SerializeField] private ResourceSprite cardBackgroundSmall;
		[SerializeField] private ResourceSprite cardBackgroundBig;
		[SerializeField] private TileObjectPoolType tileObjectPoolType;
		[SerializeField] private AbilityTriggerType abilityTriggerType;
		[SerializeField] private List<AbilityEffectResultTask> abilityEffectTypes;

		public ResourceSprite CardBackgroundSmall
		{
			get { return cardBackgroundSmall; }
		}

		public ResourceSprite CardBackgroundBig
		{
			get { return cardBackgroundBig; }
		}

		public TileObjectPoolType TileObjectPoolType
		{
			get { return tileObjectPoolType; }
		}

		public AbilityTriggerType AbilityTriggerType
		{
			get { return abilityTriggerType; }
		}

		public List<AbilityEffectResultTask> AbilityEffectTypes
		{
			get { return abilityEffectTypes; }
		}

		/// <summary>
		/// Resolved by the literal name on every get, so the registered item must be named exactly
		/// NoHeroCardData; the same holds for NoBuildingCardData below.
		/// </summary>
		public static CardVisualsDataItem NoHeroCardData
		{
			get { return Enum<CardVisualsDataItem>.GetEnumItemByName("NoHeroCardData"); }
		}

		public static CardVisualsDataItem NoBuildingCardData
		{
			get { return Enum<CardVisualsDataItem>.GetEnumItemByName("NoBuildingCardData"); }
		}
	}
}
