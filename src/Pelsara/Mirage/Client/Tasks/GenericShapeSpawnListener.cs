/*
 * Shows a spawn ability: it plays the building animation on the source tile, then after
 * animationToEffectTime puts a spawn-shape effect on every affected tile at once. onFinished is
 * called after effectToFinishTime, which with the defaults is 1.1 seconds after the routine
 * starts. An empty AffectedTiles array finishes immediately.
 */
using System.Collections;
using System.Collections.Generic;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class GenericShapeSpawnListener : GenericEffectListener
	{
		[SerializeField] private float animationToEffectTime = 0.1f;
		[SerializeField] private float effectToFinishTime = 1.0f;
		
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
			
			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			TriggerBuildingAbilityAnimation(gameResult.SourceTile);
			
			yield return new WaitForSeconds(animationToEffectTime);

			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				SpawnEffectAtTile(
					gameResult.AffectedTiles[i],
					VisualEffectsPoolType.GenericSpawnShape,
					0.05f,
					0.0f,
					1.0f);	
			}
			
			// A fixed wait rather than a wait on the spawned effects, so their actual length is
			// not checked here.
			yield return new WaitForSeconds(effectToFinishTime);
			
			onFinished.Invoke();
		}
	}
}
