/*
 * Plays a cleave effect on the source tile, then after startToEffectTime plays the configurable
 * effectType on each affected tile. Damage popups follow, then onFinished after popupTimeToFinish.
 * Target positions come from the base class's GetTargetPositions and are indexed in step with
 * AffectedTiles and AffectedTileData. With the default delays, the callback fires about 2.2
 * seconds after activation.
 */
using Pelsara.Framework.Core.ServiceLocator;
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
	public class CleaveEffectListener : GenericEffectListener
	{
		private ServiceReference<IGrid> grid;

		[SerializeField]
		private VisualEffectsPoolType effectType = VisualEffectsPoolType.GenericDamageAffected;
		[SerializeField]
		private float effectDuration = 1.5f;
		[SerializeField]
		private float startToEffectTime = 1f;
		[SerializeField]
		private float effectToPopupTime = 1f;
		[SerializeField]
		private float popupTimeToFinish = 0.2f;

		public override bool ShowTrigger => true;

		override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			float duration = effectDuration;
			SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.CleaveEffect, 0f, 0, duration);
			
			yield return new WaitForSeconds(startToEffectTime);

			// Positions are fetched after the first wait and reused for both the hit effects and
			// the popups.
			Vector3[] targetPositions = GetTargetPositions(gameResult);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				SpawnEffectAtPosition(targetPositions[i], effectType, 0.1f);
			}

			yield return new WaitForSeconds(effectToPopupTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				ShowIconPopup(EffectIconPoolType.Damage, targetPositions[i], gameResult.AffectedTileData[i].amount);
			}

			yield return new WaitForSeconds(popupTimeToFinish);
			onFinished();
		}
	}
}
