/*
 * Plays the heal visuals for a Blessing of Life result and reports completion through the
 * callback. OnResultActivated sums the heal amounts and finishes at once when there is nothing to
 * show. Otherwise ShowEffect starts one promise chain per affected tile, and onFinished runs once
 * Promise.All settles. Each chain plays the pooled blessing effect, then shows the heal number on
 * a pooled icon, then despawns that icon.
 */
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class BlessingOfLifeEffectListener : GenericEffectListener
	{
        public override bool ShowTrigger => true;

        override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			// The heals are summed first so a result whose amounts add to 0 skips the animation.
			// For example, amounts 3 and 0 give 3, so the effect still plays on both tiles.
			int totalHeal = 0;
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				totalHeal += gameResult.AffectedTileData[i].amount;
			}

			if (gameResult.AffectedTiles.Length <= 0 || totalHeal==0)
			{
				onFinished();
				return;
			}

			ShowEffect(gameResult).Done(onFinished);
		}

		private IPromise ShowEffect(GenericAbilityEffectResult gameResult)
		{
			List<IPromise> promises = new List<IPromise>();
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				Vector3 position = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				// A tile holding a base shows its effect at the player's base position instead of
				// at the tile's own position.
				if (gameResult.AffectedTiles[i].Base != null)
				{
					position = abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());
				}

				// These are copied into locals so each lambda below captures this tile's values
				// and not the shared loop variable i.
				int healAmount = gameResult.AffectedTileData[i].amount;
				EffectIcon effectIcon = (SimplePool.SpawnType(EffectIconPoolType.Heal, position, Quaternion.identity)).GetComponent<EffectIcon>();

				promises.Add(Promise.Routine(ShowAffected(position))
					.Then(() => effectIcon.ShowValue(healAmount))
					.Then(() => effectIcon.Despawn())
				);
			}

			return Promise.All(promises);
		}

		private IEnumerator ShowAffected(Vector3 startPosition)
		{
			startPosition = startPosition + Vector3.up * 0.1f; // Raise it a bit
			PoolMember healAffected = SimplePool.SpawnType(VisualEffectsPoolType.BlessingOfLife, startPosition, Quaternion.identity);
			PlayAbilityEffect abilityEffect = healAffected.GetComponent<PlayAbilityEffect>();
			
			// The icon's value is shown only after this routine ends, which happens once the
			// effect's start routine has finished.
			Routine effectRoutine = Routine.Start(abilityEffect.TriggerStartEffectRoutine(0f, 1.2f));
			yield return effectRoutine;
		}
	}
}
