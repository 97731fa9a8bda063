/*
 * Shows a building's ability healing tiles. It triggers the building's ability animation, then
 * draws chains from a start position to each affected tile. After that it plays heal effects, then
 * heal popups, then calls onFinished, each step after its serialized delay. OnResultActivated
 * finishes at once when there are no affected tiles or no source tile, because the animation is
 * triggered on the source tile.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelsara.Pooling;

namespace Pelsara.Mirage.Client.Tasks
{
	public class ConstructBuildingAbilityEffectListener : GenericEffectListener
	{
        [SerializeField]
        private float chainsDuration = 1.5f;
        [SerializeField]
        private float startToImpactTime = 0.5f;
        [SerializeField]
        private float impactToPopupTime = 0.3f;
        [SerializeField]
        private float popupToFinishTime = 0.2f;

        public override bool ShowTrigger => true;

        override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			if(gameResult.AffectedTiles.Length <= 0 || (gameResult.SourceTile == null))
			{
				onFinished();
				return;
			}
			Routine.Start(ShowLink(gameResult, onFinished));
		}

		private IEnumerator ShowLink(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			TriggerBuildingAbilityAnimation(gameResult.SourceTile);
			
			// The start position comes from the base class's GetStartPosition, and all chains
			// share it.
			Vector3 startPosition = GetStartPosition(gameResult);
			Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length]; ;
			for (int i = 0; i < targetPositions.Length; i++)
			{
				targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				float duration = chainsDuration;
				SpawnChains(startPosition, targetPositions[i], VisualEffectsPoolType.ConstructBuildingChain, 0.2f, 0.2f, 0f, duration);
			}

			// With the defaults, startToImpactTime (0.5) is shorter than chainsDuration (1.5), so
			// the heal effects begin before the chains' duration has run out.
			yield return new WaitForSeconds(startToImpactTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.HealEffectAffected, 0.1f);
			}

			yield return new WaitForSeconds(impactToPopupTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				ShowIconPopup(EffectIconPoolType.Heal, targetPositions[i], gameResult.AffectedTileData[i].amount);
			}

			yield return new WaitForSeconds(popupToFinishTime);
			onFinished();
		}
	}
}
