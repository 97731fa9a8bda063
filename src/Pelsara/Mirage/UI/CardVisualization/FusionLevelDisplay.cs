/*
 * Writes the card's level into a localized template and colors it by rarity, at half opacity when
 * CardVisuals marks graphics unavailable. SetText reads the CardVisuals stored by
 * OnCardVisualsChange, so it relies on that call having come first.
 */
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Localization.UI;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Visualizers;
using Scripts.Implementation.Graphics.CardVisualization;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class FusionLevelDisplay : DataVisualizer<IVisualizableAsCard>, IOnCardVisualsChange
	{
		[SerializeField] private TextMeshProUGUI text;
		[SerializeField, EnumAsIndex(typeof(Rarity))] private Color[] rarityColors;

		private static LocalizationKey levelKey = new LocalizationKey("cardinfo_level");
		private CardVisuals cardVisuals;

		protected override void OnDisplay()
		{
			SetText();
		}

		private void SetText()
		{
			if (Item == null) return;
			
			// The localized template receives Level as {0}, and rarityColors is indexed by the
			// integer value of Rarity.
			text.text = string.Format(levelKey.Localize(), Item.Level);
			var color = rarityColors[(int) Item.Rarity];
			color.a = cardVisuals.AvailableGraphics ? 1 : 0.5f;
			text.color = color;
		}

		public void OnCardVisualsChange(CardVisuals cardVisuals)
		{
			this.cardVisuals = cardVisuals;
			SetText();
		}
	}
}
