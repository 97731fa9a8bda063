/*
 * Shows the card's background art at the size the parent CardVisuals reports. It loads the small
 * or big ResourceSprite with this component as owner, and unloads the previous sprite first, so it
 * holds at most one. Size and availability changes arrive through OnCardVisualsChange, while
 * Display and Release from the visualizer tree drive loading and unloading.
 */
using Pelsara.Framework.ResourceAssets.Types;
using Pelsara.Mirage.UI.Visualizers;
using Scripts.Implementation.Graphics.CardVisualization;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.CardVisualization
{
	public class CardVisualsArtDisplay : DataVisualizer<IVisualizableAsCard>, IOnCardVisualsChange
	{
		[SerializeField] private Image cardArtImage;
		[SerializeField] private Color unavailableColor;

		private CardVisuals cardVisuals;
		private CardVisuals.Size loadedSize = CardVisuals.Size.None;
		private ResourceSprite loadedVisuals;

		public void OnCardVisualsChange(CardVisuals cardVisuals)
		{
			this.cardVisuals = cardVisuals;
			LoadArt();
			if (Item == null) return;
			
			cardArtImage.color = cardVisuals.AvailableGraphics ? Color.white : unavailableColor;
		}

		protected override void OnDisplay()
		{
			LoadArt();
		}

		private void LoadArt()
		{
			if (Item == null) return;
			
			ResourceSprite spriteToLoad = null;
			switch (cardVisuals.CurrentSize)
			{
				case CardVisuals.Size.Small:
					spriteToLoad = Item.Visuals.CardBackgroundSmall;
					break;
				case CardVisuals.Size.Big:
					spriteToLoad = Item.Visuals.CardBackgroundBig;
					break;
			}

			// The sprite already loaded, for example when the size is unchanged, needs no work;
			// without this check it would be unloaded and loaded again.
			if (loadedVisuals == spriteToLoad) return;

			UnloadArt();

			// Size None maps to no sprite, so the art stays cleared after the unload above.
			if (spriteToLoad == null) return;
			
			cardArtImage.sprite = spriteToLoad.Get(this);
			loadedVisuals = spriteToLoad;
			loadedSize = cardVisuals.CurrentSize;
		}

		protected override void OnRelease()
		{
			UnloadArt();
		}

		private void UnloadArt()
		{
			if (loadedVisuals != null)
			{
				cardArtImage.sprite = null;
				loadedVisuals.Unload(this);
				loadedVisuals = null;
			}

			loadedSize = CardVisuals.Size.None;
		}
	}
}
