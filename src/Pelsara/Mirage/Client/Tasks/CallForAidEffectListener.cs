/*
 * Plays Call for Aid visuals in three timed steps. First an effect appears on the source tile.
 * After effectToAreaTime, a spawn-shape marker appears on each affected tile. After
 * areaToSpawnTime, the affected-tile effect plays there. Positions are looked up once in the
 * second step and reused by the third. There are no popups.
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
	public class CallForAidEffectListener : GenericEffectListener
	{
		[SerializeField]
		private float effectToAreaTime = 0.5f;
		[SerializeField]
		private float areaToSpawnTime = 0.5f;

		public override bool ShowTrigger => true;

		override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
			SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.CallForAidSource, 0.1f);

			yield return new WaitForSeconds(effectToAreaTime);

			Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.GenericSpawnShape, 0.05f);
			}

			yield return new WaitForSeconds(areaToSpawnTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{				
				SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.CallForAidAffected, 0.1f);
			}

			// This is called in the same frame the last effects are spawned, without waiting for
			// any spawned effect to end.
			onFinished();
		}
	}
}
