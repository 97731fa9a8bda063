/*
 * Controls a card's outline. Initialization sets every outline image to defaultColor and hides the
 * outline, and display shows it only for an owned Card that is both highlighted and playable.
 * SetColor and ResetColor tween the image colors with DOTween over colorLerpDuration seconds.
 */
using DG.Tweening;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class OutlineDisplay : DataVisualizer<IVisualizableAsCard>
	{
		[SerializeField] private CardVisuals cardVisuals;
		[SerializeField] private Color defaultColor;
		[SerializeField] private Image[] outlineImages;
		[SerializeField] private float colorLerpDuration = 1;

		protected override void OnInitialize(IVisualizableAsCard item)
		{
			for (var i = 0; i < outlineImages.Length; i++)
				outlineImages[i].color = defaultColor;

			gameObject.SetActive(false);
		}

		protected override void OnDisplay()
		{
			var card = Item as Card;
			// An item that is not a Card, or a Card with no owner, leaves the outline's visibility
			// as it was.
			if (card == null || card.Owner == null)
				return;

			EnableOutline(card.IsHighlightActive() && card.IsCardPlayable());
		}

		public void EnableOutline(bool enable)
		{
			gameObject.SetActive(enable);
		}

		public void SetColor(Color color)
		{
			for (var i = 0; i < outlineImages.Length; i++)
				outlineImages[i].DOColor(color, colorLerpDuration);
		}

		public void ResetColor()
		{
			SetColor(defaultColor);
		}
	}
}
