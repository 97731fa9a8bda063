/*
 * Plays one blizzard effect, then shows damage popups on every affected tile, then calls
 * onFinished after a final pause. ShowEffect runs as a routine. It spawns the effect at the world
 * origin, waits effectToPopupTime, pops up each tile's damage amount, and waits popupToFinishTime.
 * With the default delays, the callback fires about 0.7 seconds after activation.
 */
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class BlizzardEffectListener : GenericEffectListener
	{

        [SerializeField]
		private float effectToPopupTime = 0.5f;
        [SerializeField]
        private float popupToFinishTime = 0.2f;

        public override bool ShowTrigger => true;

        override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			// The effect is spawned at the world origin and not at a tile. Nothing waits for it to
			// end.
			SpawnEffectAtPosition(Vector3.zero, VisualEffectsPoolType.BlizzardEffect, 0f,0f, 5f);
			yield return new WaitForSeconds(effectToPopupTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				Vector3 position = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;			
				ShowIconPopup(EffectIconPoolType.Damage, position, gameResult.AffectedTileData[i].amount);
			}

			yield return new WaitForSeconds(popupToFinishTime);
			onFinished();
		}
	}
}
