/*
 * Plays a curse effect on every affected tile at the same time. Each tile gets a pooled effect
 * above it, whose start routine is launched, and the tile's squad pawns or hero pawn are handed to
 * that effect's ConvertRotator. Unlike ConfinementEffectListener, the loop does not wait per tile.
 * It collects the routines, and ShowEffect then waits for all of them. onFinished is attached to
 * the outer routine's OnEndedEvent, or called directly when no tiles are affected.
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
	public class CurseOfStringsEffectListener : GenericEffectListener
	{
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

				PoolMember effect = SimplePool.SpawnType(VisualEffectsPoolType.CurseOfStrings, startPosition + Vector3.up * 0.1f, Quaternion.identity);
				
				PlayAbilityEffect abilityEffect = effect.GetComponent<PlayAbilityEffect>();
				// Each routine is stored so that WaitForRoutines below can wait for every tile's
				// effect together.
				routines[i] = Routine.Start(abilityEffect.TriggerStartEffectRoutine(0f, 3f));

                List<Transform> pawnTransforms = new List<Transform>();
				// Units pass all their squad pawns and heroes pass their single spawned pawn. Any
				// other tile passes an empty list.
				if(gameResult.AffectedTiles[i].Unit != null)
				{
					Squad squad = visualsService.Reference.GetUnitVisuals(gameResult.AffectedTiles[i].Unit).Squad;
					for (int j = 0; j < squad.PawnList.Count; j++)
					{
						pawnTransforms.Add(squad.PawnList[j].transform);
                    }					
				}
				else if (gameResult.AffectedTiles[i].Hero !=null)
				{
                    pawnTransforms.Add(visualsService.Reference.GetHeroVisuals(gameResult.AffectedTiles[i].Hero).SpawnedPawn.transform);
                }
				// The pawns are handed over after the effect routine has started, and they stay
				// reparented until the effect's animator state finishes.
				effect.GetComponent<ConvertRotator>().SetParentForRotationAnimation(pawnTransforms);
            }
    
			yield return new WaitForRoutines(routines);
		}
	}
}
