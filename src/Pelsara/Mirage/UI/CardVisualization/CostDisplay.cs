/*
 * Writes the card's mana cost into a label and tints it. A comparison card picks the increased or
 * decreased tint, unavailable graphics pick unavailableColor, and reset returns to the default.
 */
using Pelsara.Mirage.UI.Visualizers;
using Scripts.Implementation.Graphics.CardVisualization;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class CostDisplay : DataVisualizer<IVisualizableAsCard>, IOnCardVisualsChange, IShowCardDifferences
	{
		[SerializeField] private TextMeshProUGUI label;
		[SerializeField] private Color defaultColor;
		[SerializeField] private Color increasedColor;
		[SerializeField] private Color decreasedColor;
		[SerializeField] private Color unavailableColor;

		private void OnManaChanged()
		{
			Display();
		}

		protected override void OnCreate()
		{
			// The label's authored color replaces the inspector's defaultColor, so reset and
			// availability restore what the prefab shows.
			if (label != null)
				defaultColor = label.color;
		}

		protected override void OnDisplay()
		{
			if (label != null)
				label.text = Item.ManaCost.ToString();
		}

		public void ShowDifferencesBetween(IVisualizableAsCard other)
		{
			if (label == null) return;

			var thisManaCost = Item.ManaCost;
			var otherManaCost = other.ManaCost;

			// A higher cost than the other card gets decreasedColor and a lower one gets
			// increasedColor; for example, 5 against 3 gives decreasedColor. Equal costs keep the
			// current color.
			if (thisManaCost == otherManaCost) return;
			
			label.color = thisManaCost > otherManaCost ? decreasedColor : increasedColor;
		}

		protected override void OnReset()
		{
			if (label != null)
				label.color = defaultColor;
		}

		public void OnCardVisualsChange(CardVisuals cardVisuals)
		{
			label.color = cardVisuals.AvailableGraphics ? defaultColor : unavailableColor;
		}
	}
}
