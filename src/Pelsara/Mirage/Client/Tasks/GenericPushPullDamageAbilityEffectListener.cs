/*
 * Plays the visuals for an ability result that pushes or pulls board objects and damages them:
 * push animations, an optional out-of-bounds effect, then a hit effect and a damage popup for each
 * collected object. OnResultActivated either finishes at once when there are no affected tiles or
 * starts ShowEffect as a routine. ShowEffect runs these phases in order, waits the serialized
 * delays between them and calls onFinished last. AbilityIterator on the result is stepped up and
 * back around some reads, and is left one step higher once the hit phase begins.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows.Gameplay;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class GenericPushPullDamageAbilityEffectListener : GenericEffectListener
	{
		/// <summary>
		/// Extra pause added after the push duration before the hit phase; it is only waited when
		/// at least one push was started.
		/// </summary>
		[SerializeField] private float pushToEffectTime;
		/// <summary>
		/// Passed to PushEffect for both of its timing arguments, and also used as the length of
		/// the out-of-bounds effect.
		/// </summary>
		[SerializeField] private float pushEffectDuration = 1.0f;
		[SerializeField] private float effectToPopupTime = 0.3f;
		[SerializeField] private float popupToFinishTime = 0.2f;

		public override bool ShowTrigger
		{
			get { return true; }
		}

		public override void OnResultActivated(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			// The empty check runs with AbilityIterator one step ahead; the decrement below
			// restores it before the routine reads the result.
			gameResult.AbilityIterator++;

			if (gameResult.AffectedTiles.Length == 0)
			{
				onFinished.Invoke();
				return;
			}

			gameResult.AbilityIterator--;

			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			List<TileObject> pushedList = new List<TileObject>();
			
			// OnPlay results use every source/affected pair from index 0; any other trigger skips
			// pair 0, so with three sources only pairs 1 and 2 are processed.
			int startIndex = gameResult.AbilityTriggerType == AbilityTriggerType.OnPlay ? 0 : 1;

			List<TileObject> tileObjectList = new List<TileObject>();
			
			List<Routine> routineList = new List<Routine>();
			
			// AffectedTiles is indexed with the same i as SourceTiles, so it needs at least as
			// many entries as SourceTiles.
			for (int i = startIndex; i < gameResult.SourceTiles.Length; i++)
			{
				if (gameResult.AffectedTiles[i].TileObject == null || pushedList.Contains(gameResult.AffectedTiles[i].TileObject))
				{
					routineList.Add(PushEffect(
						gameResult.SourceTiles[i],
						gameResult.AffectedTiles[i],
						VisualEffectsPoolType.PushGraphics,
						pushEffectDuration,
						pushEffectDuration));
					
					pushedList.Add(gameResult.AffectedTiles[i].TileObject);
				}

				// Every visited source object is collected for the hit phase, whether or not a
				// push was started for it.
				tileObjectList.Add(gameResult.SourceTiles[i].TileObject);
			}

			// A non-OnPlay result with a single source gets the out-of-bounds effect from the
			// source tile toward the affected tile; the iterator is advanced only for the
			// affected-tile lookup.
			if (gameResult.AbilityTriggerType != AbilityTriggerType.OnPlay && gameResult.SourceTiles.Length == 1)
			{
				var sourcePosition =
					visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;

				gameResult.AbilityIterator++;

				var targetPosition =
					visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
				
				gameResult.AbilityIterator--;

				yield return SpawnOutofBoundsEffect(sourcePosition, targetPosition);
			}

			if (routineList.Count > 0)
			{
				// With the default fields this waits 1.0 + 0 = 1 second; the wait is skipped when
				// no push was started.
				yield return new WaitForSeconds(pushEffectDuration + pushToEffectTime);
			}

			gameResult.AbilityIterator++;

			yield return new WaitForSeconds(effectToPopupTime);

			// i counts from 0 here, so AffectedTileData is read from index 0 even when the
			// collection loop began at index 1.
			for (int i = 0; i < tileObjectList.Count; i++)
			{
				// Stays at the zero vector when the object is neither a Unit nor a Hero, including
				// null, so its hit effect and popup appear at the world origin.
				Vector3 position = default(Vector3);

				if (tileObjectList[i] is Unit)
				{
					position = visualsService.Reference.GetUnitVisuals(tileObjectList[i] as Unit).WorldPosition;
				}

				if (tileObjectList[i] is Hero)
				{
					position = visualsService.Reference.GetHeroVisuals(tileObjectList[i] as Hero).WorldPosition;
				}
				
				SpawnEffectAtPosition(position, VisualEffectsPoolType.PushDamageHit, 0.1f, 0.0f, 1.0f);
				
				ShowIconPopup(
					EffectIconPoolType.Damage,
					position,
					gameResult.AffectedTileData[i].amount);
			}

			yield return new WaitForSeconds(popupToFinishTime);

			onFinished.Invoke();
		}
		
		private Routine SpawnOutofBoundsEffect(Vector3 position, Vector3 lookAtPosition)
		{
			// Spawns slightly above the source and turns to face the target on the horizontal
			// plane, keeping its own y. It then moves onto the target and starts the effect
			// routine, which is returned for the caller to yield on.
			PoolMember effectObject = SimplePool.SpawnType(VisualEffectsPoolType.PushGraphics,
				position + Vector3.up * 0.1f, Quaternion.identity);

			effectObject.transform.LookAt(
				new Vector3(lookAtPosition.x, effectObject.transform.position.y, lookAtPosition.z));
			
			effectObject.transform.position = lookAtPosition;

			Routine routine = Routine.Start(
				effectObject.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(0.0f, pushEffectDuration));
			
			return routine;
		}
	}
}
