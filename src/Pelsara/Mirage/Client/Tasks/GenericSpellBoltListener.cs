/*
 * Fires a spell bolt from one start point to every affected tile and finishes when all bolts are
 * done. The start is the acting player's base for OnPlay results and the source tile for any other
 * trigger. Bolts launch 0.1 seconds apart, each aimed at its tile or, when the tile holds a base,
 * at the base position of that base's controller. An empty AffectedTiles array finishes at once.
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
	public class GenericSpellBoltListener : GenericEffectListener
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
			
			Routine.Start(FireBolt(gameResult, onFinished));
		}

		private IEnumerator FireBolt(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			Routine[] routines = new Routine[gameResult.AffectedTiles.Length];
			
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

			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				Vector3 targetPosition =
					visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i])
						.transform.position;
				
				if (gameResult.AffectedTiles[i].Base != null)
				{
					// Uses the base's own controller, not the acting player, so the bolt flies to
					// the base of whoever controls that base.
					PlayerType playerType = gameResult.AffectedTiles[i].Base.Controller.GetPlayerType();
					
					targetPosition =
						abilityService.Reference.GetPlayerBasePosition(playerType);
				}
				
				// Only the spawn point is raised 0.5 units; the trajectory passed below starts
				// from startPosition itself.
				Vector3 boltStartPosition = (startPosition + Vector3.up * 0.5f);
				
				PlayBoltEffect boltEffect = SimplePool.SpawnType<VisualEffectsPoolType>(VisualEffectsPoolType.GenericSpellBolt,
					boltStartPosition,
					Quaternion.identity).GetComponent<PlayBoltEffect>();
				
				routines[i] = Routine.Start(boltEffect.TriggerStartEffectRoutine(startPosition, targetPosition, 0.3f, 0.5f, 2.0f));

				// Staggers the launches: with three targets, bolts start at 0, 0.1 and 0.2
				// seconds.
				yield return new WaitForSeconds(0.1f);
			}
			
			// Waits for every bolt routine started in the loop, including any still in flight
			// after the last stagger.
			yield return new WaitForRoutines(routines);

			onFinished.Invoke();
		}
	}
}
