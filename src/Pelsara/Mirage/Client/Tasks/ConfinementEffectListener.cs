/*
 * Plays a confinement effect on each affected tile, one tile at a time. For each tile it spawns
 * the pooled effect above the tile and hands the tile's squad pawns or hero pawn to the effect's
 * ConvertRotator. It then waits for the effect's start routine, shows a damage popup, and pauses
 * before the next tile. OnResultActivated ends at once when no tiles are affected. Otherwise it
 * hooks onFinished to the routine's OnEndedEvent, so the callback runs once the whole sequence has
 * ended.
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
	public class ConfinementEffectListener : GenericEffectListener
	{
		[SerializeField]
		private float jumpHeight = 0.2f;
		[SerializeField]
		private float jumpDuration = 0.2f;
		[SerializeField]
		private float animationDuration = 3f;
		[SerializeField]
		private float timeBeforeFall = 0.2f;
		[SerializeField]
		private float timeBeforePopup = 0.01f;

		public override bool ShowTrigger => true;

		override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			if (gameResult.AffectedTiles.Length <= 0)
			{
				onFinished();
				return;
			}

			Routine routine = Routine.Start(ShowEffect(gameResult));
			routine.OnEndedEvent += onFinished;
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult)
		{
			Routine[] routines = new Routine[gameResult.AffectedTiles.Length];
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				Vector3 startPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;

				PoolMember effect = SimplePool.SpawnType(VisualEffectsPoolType.Confinement, startPosition + Vector3.up * 0.1f, Quaternion.identity);
				List<Transform> pawnTransforms = new List<Transform>();
				// A unit contributes all of its squad pawns. Otherwise a hero contributes its one
				// spawned pawn. A tile with neither passes an empty list.
				if (gameResult.AffectedTiles[i].Unit != null)
				{
					Squad squad = visualsService.Reference.GetUnitVisuals(gameResult.AffectedTiles[i].Unit).Squad;
					for (int j = 0; j< squad.PawnList.Count; j++)
					{
						pawnTransforms.Add(squad.PawnList[j].transform);
                    }
				}
				else if (gameResult.AffectedTiles[i].Hero != null)
				{
                    pawnTransforms.Add(visualsService.Reference.GetHeroVisuals(gameResult.AffectedTiles[i].Hero).SpawnedPawn.transform);
                }
				
				// The pawns are handed over before the animation starts. ConvertRotator keeps them
				// parented under the effect's root until its animator state finishes.
				effect.GetComponent<ConvertRotator>().SetParentForRotationAnimation(pawnTransforms);

				PlayAbilityEffect abilityEffect = effect.GetComponent<PlayAbilityEffect>();
				// Waiting here makes the tiles play one after another, not together as in
				// CurseOfStringsEffectListener.
				yield return Routine.Start(abilityEffect.TriggerStartEffectRoutine(0.2f, animationDuration));

				yield return new WaitForSeconds(timeBeforePopup);
				ShowIconPopup(EffectIconPoolType.Damage, startPosition, gameResult.AffectedTileData[i].amount);

				// The next tile's effect starts only after this pause, so each tile takes its
				// effect routine plus timeBeforePopup plus timeBeforeFall.
				yield return new WaitForSeconds(timeBeforeFall);
			}

			yield return new WaitForRoutines(routines);
		}
	}
}
