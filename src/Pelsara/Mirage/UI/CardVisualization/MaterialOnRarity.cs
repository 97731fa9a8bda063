/*
 * Swaps a UI Graphic's material on display: materialToSet when the card's rarity equals
 * setOnRarity, and otherRarityMaterial for any other rarity. A null item leaves the material
 * unchanged.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class MaterialOnRarity : DataVisualizer<IVisualizableAsCard>
	{
		[SerializeField] private Rarity setOnRarity;
		[SerializeField] private Material materialToSet;
		[SerializeField] private Material otherRarityMaterial;
		[SerializeField] private Graphic uiGraphic;

		protected override void OnDisplay()
		{
			if (Item == null) return;
			uiGraphic.material = Item.Rarity == setOnRarity ? materialToSet : otherRarityMaterial;
		}
	}
}
