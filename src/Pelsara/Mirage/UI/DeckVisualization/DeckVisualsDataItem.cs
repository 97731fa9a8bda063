/*
 * Inspector-set visual data for a deck: large and small icons, a deck colour, large and small deck
 * resource sprites, and one set of dark, light and glow colours for each of unit, spell, building
 * and hero cards. GetCardColors is the only member with logic; it picks the colour set for a card
 * type.
 */
using System;
using Pelsara.Framework.Enums;
using Pelsara.Framework.ResourceAssets.Types;
using Pelsara.Mirage.Configs.Cards;
using UnityEngine;

namespace Pelsara.Mirage.UI.DeckVisualization
{
	public class DeckVisualsDataItem : EnumItem
	{
		/// <summary>
		/// Marked Serializable so Unity stores and shows the three colours of each set as fields of
		/// the item.
		/// </summary>
		[Serializable]
		public class CardColors
		{
			public Color darkColor;
			public Color lightColor;
			public Color glowColor;
		}

		[SerializeField] private Sprite icon;
		[SerializeField] private Sprite smallIcon;
		[SerializeField] private Color deckColor;
		[SerializeField] private ResourceSprite deckSprite;
		[SerializeField] private ResourceSprite smallDeckSprite;
		[SerializeField] private CardColors unitColors;
		[SerializeField] private CardColors spellColors;
		[SerializeField] private CardColors buildingColors;
		[SerializeField] private CardColors heroColors;

		public Sprite Icon
		{
			get { return icon; }
		}

		public Sprite SmallIcon
		{
			get { return smallIcon; }
		}

		public Color DeckColor
		{
			get { return deckColor; }
		}

		public ResourceSprite DeckSprite
		{
			get { return deckSprite; }
		}

		public ResourceSprite SmallDeckSprite
		{
			get { return smallDeckSprite; }
		}

		/// <summary>
		/// Spell, Building and Hero each get their own set; every other CardType value falls to the
		/// default branch and gets unitColors, so a new card type shows unit colours until it gets
		/// its own case.
		/// </summary>
		public CardColors GetCardColors(CardType cardType)
		{
			switch (cardType)
			{
				case CardType.Spell:
					return spellColors;
				case CardType.Building:
					return buildingColors;
				case CardType.Hero:
					return heroColors;
				default:
					return unitColors;
			}
		}
	}
}
