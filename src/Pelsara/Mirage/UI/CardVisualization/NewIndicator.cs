/*
 * Toggles its own GameObject as a badge. It is hidden on creation and reset, and shown on display
 * only when the item's IsNew is true.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Visualizers;

using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class NewIndicator : DataVisualizer<IIsNew>
	{
		protected override void OnCreate()
		{
			gameObject.SetActive(false);
		}

		protected override void OnDisplay()
		{
			gameObject.SetActive(Item.IsNew);
		}

		protected override void OnReset()
		{
			gameObject.SetActive(false);
		}
	}
}
