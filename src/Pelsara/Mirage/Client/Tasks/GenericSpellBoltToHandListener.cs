/*
 * Fires a single spell bolt toward the base position of the player who controls the object on the
 * source tile, then calls onFinished when the bolt routine ends. Unlike the other listeners, it
 * has no early finish for empty results.
 */
using System.Collections;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class GenericSpellBoltToHandListener : GenericEffectListener
	{
		public override bool ShowTrigger
		{
			get { return true; }
		}

		public override void OnResultActivated(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			Routine.Start(FireBolt(gameResult, onFinished));
		}

		private IEnumerator FireBolt(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			// OnPlay results start at the acting player's base; all other triggers start at the
			// source tile.
			Vector3 startPosition = Vector3.zero;

			switch (gameResult.AbilityTriggerType)
			{
				case AbilityTriggerType.OnPlay:
				{
					startPosition = abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());
					break;
				}
				default:
				{
					startPosition = visualsService.Reference
						.GetTileVisuals(gameResult.SourceTile).transform.position;
					break;
				}
			}

			// Read for every trigger type, so SourceTile and its TileObject must be set even for
			// OnPlay results.
			PlayerType playerType = gameResult.SourceTile.TileObject.Controller.GetPlayerType();
					
			Vector3 targetPosition =
				abilityService.Reference.GetPlayerBasePosition(playerType);
				
			Vector3 boltStartPosition = (startPosition + Vector3.up * 0.5f);
				
			PlayBoltEffect boltEffect = SimplePool.SpawnType<VisualEffectsPoolType>(VisualEffectsPoolType.GenericSpellBolt,
				boltStartPosition,
				Quaternion.identity).GetComponent<PlayBoltEffect>();

			// onFinished waits on this single bolt routine.
			yield return Routine.Start(boltEffect.TriggerStartEffectRoutine(startPosition, targetPosition, 0.3f, 0.5f, 2.0f));
			
			onFinished.Invoke();
		}
	}
}
