using System;
using System.Collections;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	/// <summary>
	/// Ability trigger = Play
	/// Animation = Area appears on the tile around the source tile and affects effects affected tiles effects. Duration is set as a fixed delay time.
	/// </summary>
	public class GenericAreaCommandListener : GenericEffectListener
	{
		[SerializeField] private float areaToAffectedTime = 0.4f;
		[SerializeField] private float affectedDuration = 0.5f;



		// Properties
		public override bool ShowTrigger => true;



		// Public methods
		public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			// With no affected tiles the source area is not shown either.
			if (gameResult.AffectedTiles.Length <= 0)
			{
				onFinished();
				return;
			}
			Routine.Start(ShowEffect(gameResult, onFinished));
		}



		// Private methods
		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericCommandArea);

			yield return new WaitForSeconds(areaToAffectedTime);

			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				// Each affected effect gets affectedDuration, the same value waited on below. With
				// the defaults onFinished comes 0.4 + 0.5 = 0.9 seconds after the start.
				SpawnEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.GenericCommandAffected, 0.1f, 0f, affectedDuration);
			}

			yield return new WaitForSeconds(affectedDuration);
			onFinished();
		}
	}
}
