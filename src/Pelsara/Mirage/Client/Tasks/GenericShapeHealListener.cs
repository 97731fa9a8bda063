/*
 * Shows a heal ability over a shape of tiles. For each affected tile, ShapeAndHeal chains the
 * shape effect, the heal effect, the pooled heal number and the icon's despawn. All chains run
 * together, and Done calls onFinished once Promise.All completes. If no tiles are affected,
 * onFinished is called immediately.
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
	public class GenericShapeHealListener : GenericEffectListener
	{
		public override bool ShowTrigger
		{
			get { return true; }
		}

		public override void OnResultActivated(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			if (gameResult.AffectedTiles.Length <= 0)
			{
				onFinished.Invoke();
				return;
			}
			
			ShapeAndHeal(gameResult)
				.Done(onFinished);
		}

		private IPromise ShapeAndHeal(GenericAbilityEffectResult gameResult)
		{
			List<IPromise> promises = new List<IPromise>();
			
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				Vector3 targetPosition =
					visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i])
						.transform.position;

				// Tiles holding a base are shown at the acting player's base position instead of
				// at the tile.
				if (gameResult.AffectedTiles[i].Base != null)
				{
					targetPosition =
						abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());
				}
				
				int damage = gameResult.AffectedTileData[i].amount;

				// Spawned during the loop, before its chain starts, and later shows the heal
				// amount from the matching AffectedTileData entry.
				var reference = SimplePool.SpawnType(EffectIconPoolType.Heal,
					targetPosition,
					Quaternion.identity);

				EffectIcon healIcon = reference.GetComponent<EffectIcon>();
				
				// The lambdas capture targetPosition, damage and healIcon, which are declared
				// inside the loop body, so each tile's chain uses its own values.
				promises.Add(
					Promise.Routine(ShowShape(targetPosition))
						.Then(() => Promise.Routine(ShowAffected(targetPosition)))
						.Then(() => healIcon.ShowValue(damage))
						.Then(() => healIcon.Despawn())
				);
			}

			return Promise.All(promises);
		}

		private IEnumerator ShowShape(Vector3 position)
		{
			PoolMember shapeEffect = SimplePool.SpawnType(VisualEffectsPoolType.GenericHealShape,
				position,
				Quaternion.identity);

			var abilityEffect = shapeEffect.GetComponent<PlayAbilityEffect>();

			var effectRoutine = Routine.Start(abilityEffect.TriggerStartEffectRoutine(0.0f, 1.0f));

			yield return effectRoutine;
		}

		private IEnumerator ShowAffected(Vector3 startPosition)
		{
			// Spawned 0.1 units above the target point, while the shape effect spawns exactly at
			// it.
			PoolMember healAffected = SimplePool.SpawnType(VisualEffectsPoolType.HealEffectAffected,
				startPosition + Vector3.up * 0.1f,
				Quaternion.identity);

			var abilityEffect = healAffected.GetComponent<PlayAbilityEffect>();

			var effectRoutine = Routine.Start(abilityEffect.TriggerStartEffectRoutine(0.0f, 1.0f));

			yield return effectRoutine;
		}
	}
}
