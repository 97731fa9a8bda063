/*
 * Plays a damage animation on each tile an ability result affects, then calls the supplied
 * callback. OnResultActivated calls it directly when no tiles are affected. Otherwise
 * ShapeAndDamage builds one promise chain per tile and combines them with Promise.All. Each chain
 * runs in order: shape effect, building shake, affected effect, damage value, then the icon is
 * despawned.
 */
using System.Collections;
using System.Collections.Generic;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class GenericShapeDamageListener : GenericEffectListener
	{
		public override bool ShowTrigger
		{
			get { return true; }
		}

		public override void OnResultActivated(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			// With zero tiles no effect is spawned and onFinished is invoked directly.
			if (gameResult.AffectedTiles.Length <= 0)
			{
				onFinished.Invoke();
				return;
			}

			ShapeAndDamage(gameResult)
				.Done(onFinished);
		}

		private IPromise ShapeAndDamage(GenericAbilityEffectResult gameResult)
		{
			List<IPromise> promises = new List<IPromise>();
			
			// AffectedTileData is read with the same index, so it must be at least as long as
			// AffectedTiles.
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				Vector3 targetPosition =
					visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i])
						.transform.position;

				// Tiles holding a base show their effects at the controlling player's base
				// position instead of at the tile visual.
				if (gameResult.AffectedTiles[i].Base != null)
				{
					targetPosition =
						abilityService.Reference.GetPlayerBasePosition(gameResult.AffectedTiles[i].Base.Controller.GetPlayerType());
				}
				
				int damage = gameResult.AffectedTileData[i].amount;
				
				// The icon is spawned before its chain starts, but it is only given a value and
				// despawned at the end of the chain.
				var reference = SimplePool.SpawnType(EffectIconPoolType.Damage,
					targetPosition,
					Quaternion.identity);

				EffectIcon healIcon = reference.GetComponent<EffectIcon>();
				
				// The tile is copied into a local so the lambda captures this tile instead of
				// reading the array through the loop index.
				var tile = gameResult.AffectedTiles[i];
	
				promises.Add(
					Promise.Routine(ShowShape(targetPosition))
						.Then(() => BuildingShake(tile))
						.Then(() => Promise.Routine(ShowAffected(targetPosition)))
						.Then(() => healIcon.ShowValue(damage))
						.Then(() => healIcon.Despawn())
				);
			}

			return Promise.All(promises);
		}

		private IPromise BuildingShake(Tile tile)
		{
			var building = tile.Building;

			if (building != null)
			{
				// The shake is started but not awaited; the promise returned is already resolved,
				// so the chain moves on at once.
				visualsService.Reference.GetBuildingVisuals(building).BuildingObject.AttackForDuration(0.5f);
			}
			
			return Promise.Resolved();
		}

		private IEnumerator ShowShape(Vector3 position)
		{
			PoolMember shapeEffect = SimplePool.SpawnType(VisualEffectsPoolType.GenericDamageShape,
				position,
				Quaternion.identity);

			var abilityEffect = shapeEffect.GetComponent<PlayAbilityEffect>();

			var effectRoutine = Routine.Start(abilityEffect.TriggerStartEffectRoutine(0.0f, 1.0f));

			// Yielding the started routine keeps the promise from Promise.Routine pending until
			// the effect routine ends.
			yield return effectRoutine;
		}

		private IEnumerator ShowAffected(Vector3 startPosition)
		{
			PoolMember healAffected = SimplePool.SpawnType(VisualEffectsPoolType.GenericDamageAffected,
				startPosition + Vector3.up * 0.1f,
				Quaternion.identity);

			var abilityEffect = healAffected.GetComponent<PlayAbilityEffect>();

			var effectRoutine = Routine.Start(abilityEffect.TriggerStartEffectRoutine(0.0f, 0.3f));

			yield return effectRoutine;
		}
	}
}
