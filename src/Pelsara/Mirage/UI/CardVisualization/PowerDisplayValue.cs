/*
 * Shows a building card's strength in a label and hides itself for any other card type. It tints
 * the label by comparison with another card or by graphics availability, with defaultColor taken
 * from the label's authored color at initialization.
 */
using Pelsara.Mirage.UI.Visualizers;
using Scripts.Implementation.Graphics.CardVisualization;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class PowerDisplayValue : DataVisualizer<IVisualizableAsCard>, IOnCardVisualsChange, IShowCardDifferences
	{
		[SerializeField] private TextMeshProUGUI label;
		[SerializeField] private Color defaultColor;
		[SerializeField] private Color increasedColor;
		[SerializeField] private Color decreasedColor;
		[SerializeField] private Color unavailableColor;

		protected override void OnInitialize(IVisualizableAsCard item)
		{
			if (label != null)
				defaultColor = label.color;
		}

		protected override void OnDisplay()
		{
			var card = Item as IVisualizableAsBuildingCard;

			gameObject.SetActive(card != null);
			if (card == null)
				return;

			// Each display restores the default tint, clearing any earlier comparison color.
			label.color = defaultColor;
			if (label != null)
				label.text = card.Strength.ToString();
		}

		public void ShowDifferencesBetween(IVisualizableAsCard other)
		{
			if (label == null) return;
			
			var thisBuildingCard = other as IVisualizableAsBuildingCard;
			var otherBuildingCard = Item as IVisualizableAsBuildingCard;
			
			if (otherBuildingCard == null || thisBuildingCard == null)
				return;

			// thisPower holds Item's strength and otherPower the compared card's strength; Item at
			// 4 against 6 gives decreasedColor, and at 6 against 4 gives increasedColor.
			var thisPower = otherBuildingCard.Strength;
			var otherPower = thisBuildingCard.Strength;

			if (thisPower == otherPower) return;
			
			label.color = thisPower < otherPower ? decreasedColor : increasedColor;
		}

		public void OnCardVisualsChange(CardVisuals cardVisuals)
		{
			label.color = cardVisuals.AvailableGraphics ? defaultColor : unavailableColor;
		}
	}
}
