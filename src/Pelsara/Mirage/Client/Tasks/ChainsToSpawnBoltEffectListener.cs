/*
 * Animates a result where extra source tiles send chains into the main source tile, which then
 * fires a bolt at each affected tile. ShowEffect waits for all chain routines and then all bolt
 * routines. It then spawns a shape on each target and calls onFinished after effectToFinishTime.
 * OnResultActivated finishes at once when nothing is affected, so no chains or bolts are drawn in
 * that case.
 */
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using System;
using System.Collections;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class ChainsToSpawnBoltEffectListener : GenericEffectListener
	{
		[SerializeField]
		private float chainsDuration = 1f;
		[SerializeField]
		private float boltDuration = 0.5f;
		[SerializeField]
		private float effectToFinishTime = 0.1f;

		public override bool ShowTrigger => true;

		override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			if (gameResult.AffectedTiles.Length <= 0)
			{
				onFinished();
				return;
			}

			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			// SourceTile is where the chains converge and where every bolt starts.
			Vector3 startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;

			Routine[] chainsRoutines = new Routine[gameResult.SourceTiles.Length];
			// The loop starts at 1, so SourceTiles[0] sends no chain. With three source tiles,
			// chains come from entries 1 and 2.
			for (int i = 1; i < gameResult.SourceTiles.Length; i++)
			{
				Vector3 chainsPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTiles[i]).transform.position;
				float duration = chainsDuration;
				chainsRoutines[i] = SpawnChains(chainsPosition, startPosition, VisualEffectsPoolType.GenericSpawnChains, 0.2f, 0.2f, 0f, duration);
			}

			// Bolts are fired only after the chain routines have been waited on.
			yield return new WaitForRoutines(chainsRoutines);

			Routine[] routines = new Routine[gameResult.AffectedTiles.Length];
			Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				float duration = boltDuration;
				routines[i] = FireBolt(startPosition, targetPositions[i], VisualEffectsPoolType.GenericSpawnBolt, 0.5f, 0.1f, 0f, duration, 2f);  						
			}

			// Target shapes appear only after every bolt routine has ended.
			yield return new WaitForRoutines(routines);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{	
				SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.GenericSpawnShape, 0.05f);
			}

			yield return new WaitForSeconds(effectToFinishTime);
			onFinished();
		}
	}
}
