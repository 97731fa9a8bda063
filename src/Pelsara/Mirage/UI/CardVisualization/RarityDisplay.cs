/*
 * Sets an image's sprite to the raritySprites entry at the integer value of the card's Rarity, so
 * the array needs one sprite per rarity value.
 */
using Pelsara.Framework.Attributes;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class RarityDisplay : DataVisualizer<IVisualizableAsCard>
	{
		[SerializeField] private Image rarityImage;
		[SerializeField, EnumAsIndex(typeof(Configs.Cards.Rarity))] private Sprite[] raritySprites;

		protected override void OnDisplay()
		{
			rarityImage.sprite = raritySprites[(int) Item.Rarity];
		}
	}
}
