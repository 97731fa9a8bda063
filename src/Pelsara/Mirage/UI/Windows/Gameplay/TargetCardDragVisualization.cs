/*
 * Drag handling for cards played on a tile. While the pointer is over the field, each drag picks
 * the tile the card can be played at whose screen position is nearest the pointer and closer than
 * maxTargetDistance, and moves the target marker there; off the field, or with no such tile, the
 * marker is hidden. Entering the field fades the card to fieldCardAlpha. Dropping plays the card
 * on the last chosen tile through the game service, or returns a rejected promise when there is
 * none. Cancelling and leaving the field clear the target.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
	/// <summary>
	/// Drag of a card that is played on a tile: marks the playable tile nearest to the pointer
	/// </summary>
	public class TargetCardDragVisualization : MonoBehaviour, ICardDragVisualization
	{
		/// <summary>
		/// Message of the exception in the rejected promise that PlayCard returns when no tile is
		/// targeted.
		/// </summary>
		private const string NO_TARGET = "no-target";

		[SerializeField] private float maxTargetDistance = 150f;
		[SerializeField] private float fieldCardAlpha = 0.5f;

		private ServiceReference<IGameService> gameService;
		private ServiceReference<IGrid> grid;
		private ServiceReference<CameraController> cameraController;
		private ServiceReference<VisualsManager> visualsManager;

		private Card card;
		private Tile targetTile;
		private bool overField;

		public void OnBeginDrag(Vector3 dragPosition, CardVisuals visuals)
		{
			card = visuals.Item as Card;
			overField = false;
			SetTarget(null);
		}

		public void OnDrag(Vector3 dragPosition, CardVisuals visuals)
		{
			SetTarget(overField ? FindTarget(dragPosition) : null);
		}

		public void OnFieldEnter(CardVisuals visuals)
		{
			overField = true;
			visuals.SetAlpha(fieldCardAlpha);
		}

		public void OnFieldExit(CardDragPointer pointer, CardVisuals visuals)
		{
			overField = false;
			SetTarget(null);
			pointer.AnimateToTransform(visuals);
		}

		public IPromise PlayCard(CardVisuals visuals)
		{
			// Copied first because SetTarget(null) clears targetTile and hides the marker before
			// the play is sent.
			Tile tile = targetTile;
			SetTarget(null);

			if (tile == null)
			{
				return Promise.Rejected(new Exception(NO_TARGET));
			}

			return gameService.Reference.PlayCard(card, tile);
		}

		public void Cancel()
		{
			overField = false;
			SetTarget(null);
			card = null;
		}

		private Tile FindTarget(Vector3 dragPosition)
		{
			UnityEngine.Camera camera = cameraController.Reference.ActiveCamera;
			GameBoard board = gameService.Reference.GameBoard;
			var options = gameService.Reference.Options;

			Tile nearestTile = null;
			// Starting at the limit means only tiles closer than it can win; e.g. with 150, a tile
			// 149 units away is chosen, one at exactly 150 is not. Vector2.Distance drops z, so
			// only screen x and y count.
			float nearestDistance = maxTargetDistance;
			for (int i = 0; i < board.Count; i++)
			{
				Tile tile = board[i];
				if (!options.CanPlayCardAt(card, tile))
				{
					continue;
				}

				Vector3 screenPosition = camera.WorldToScreenPoint(grid.Reference.CoordinatesToWorldPosition(tile.Coordinates));
				float distance = Vector2.Distance(screenPosition, dragPosition);
				// Strict less-than keeps the first tile in board order when two are equally near.
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearestTile = tile;
				}
			}

			return nearestTile;
		}

		private void SetTarget(Tile tile)
		{
			targetTile = tile;

			TargetVisuals targetVisuals = visualsManager.Reference.GetTargetVisuals();
			if (tile == null)
			{
				targetVisuals.Hide();
				return;
			}

			targetVisuals.transform.position = grid.Reference.CoordinatesToWorldPosition(tile.Coordinates);
			targetVisuals.gameObject.SetActive(true);
		}
	}
}
