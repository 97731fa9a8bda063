/*
 * Shows a Brew of Fortification result in stages. First comes a main effect at a serialized
 * position. Next is a pass over the whole board that marks each building on a tile whose tile
 * object the result's player controls, and links it to nearby affected tiles. Heal popups and
 * onFinished follow. ShowEffect handles one building at a time and waits delayBetweenBuildings
 * after each, while each ShowLink runs as its own routine that nothing waits for. ShowLink draws
 * chains and heal effects only to affected tiles within 1.5 world units of the building.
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
	public class BrewOfFortificationEffectListener : GenericEffectListener
	{
		[SerializeField]
        private Vector3 effectPosition;
        [SerializeField]
        private float buildingEffectTime;
        [SerializeField]
        private float mainEffectTime;
        [SerializeField]
        private float finishTime;
        [SerializeField]
        private float healToPopupTime;
        [SerializeField]
        private float delayBetweenBuildings = 0.5f;
        [SerializeField]
        private float chainsDuration = 0.5f;
        [SerializeField]
        private float chainsToHeal = 0.3f;

        public override bool ShowTrigger => true;

        override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			float effectDuration = mainEffectTime;
			// effectDuration starts as mainEffectTime, and the building loop below overwrites it
			// with buildingEffectTime.
			SpawnEffectAtPosition(effectPosition, VisualEffectsPoolType.BrewOfFortification, 0.1f, 0, effectDuration);
			yield return new WaitForSeconds(mainEffectTime);

			GameBoard board = gameService.Reference.GameBoard;
			int cc = 0;
			for (int i = 0; i < board.Count; i++)
			{
				Pelsara.Mirage.Client.Board.Tile t = gameService.Reference.GameBoard[i];
				// Tiles with no tile object are skipped before Controller is read on the next
				// check.
				if (t.TileObject == null)
				{
					continue;
				}

				bool playerTileObject = gameResult.Player.GetPlayerType() == t.TileObject.Controller.GetPlayerType();
				if (!playerTileObject)
				{
					continue;
				}

				if (t.Building != null)
				{
					effectDuration = buildingEffectTime;
					SpawnEffectAtTile(t, VisualEffectsPoolType.BrewOfFortAffected, 0.1f, 0f*cc, effectDuration);
					cc++;
					Routine.Start(ShowLink(t, gameResult));
					// This wait makes the buildings light up in sequence. With the default 0.5 and
					// four qualifying buildings, this stage lasts 2 seconds before healToPopupTime
					// begins.
					yield return new WaitForSeconds(delayBetweenBuildings);
				}
			}

			// Popups cover every affected tile, including tiles that no building linked to.
			yield return new WaitForSeconds(healToPopupTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				Vector3 position = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				ShowIconPopup(EffectIconPoolType.Heal, position, gameResult.AffectedTileData[i].amount);
			}

			yield return new WaitForSeconds(finishTime);
			onFinished();
		}

		private IEnumerator ShowLink(Pelsara.Mirage.Client.Board.Tile buildingTile, GenericAbilityEffectResult gameResult)
		{
			Vector3 startPosition = visualsService.Reference.GetTileVisuals(buildingTile).transform.position;
			Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
			for (int i = 0; i < targetPositions.Length; i++)
			{
				targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;

				Vector3 r = targetPositions[i] - startPosition;
				// Only affected tiles within 1.5 units of the building get a chain. For example, a
				// tile 1.0 away is linked and a tile 2.0 away is skipped.
				if (r.magnitude > 1.5f)
				{
					continue;
				}

				float duration = chainsDuration;
				SpawnChains(startPosition, targetPositions[i], VisualEffectsPoolType.ConstructBuildingChain, 0.2f, 0.2f, 0f, duration);
			}

			yield return new WaitForSeconds(chainsToHeal);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				// The same 1.5-unit test is repeated so heal effects appear on exactly the tiles
				// that got chains. Every position was filled above before its distance check.
				if ((targetPositions[i] - startPosition).magnitude > 1.5f)
				{
					continue;
				}
				SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.HealEffectAffected, 0.1f);
			}			
		}
	}
}
