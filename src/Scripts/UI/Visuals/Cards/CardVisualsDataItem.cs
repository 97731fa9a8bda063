using Pelsara.Framework.Enums;
using Pelsara.Framework.ResourceAssets.Types;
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
