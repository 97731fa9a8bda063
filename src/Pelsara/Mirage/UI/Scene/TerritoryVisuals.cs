/*
 * Drives one player's territory bar, showing the furthest row that player's tile objects reach,
 * counted from their own side. After game start, objects entering tiles can only raise the value,
 * while losses, turn changes, resumes and the local end of turn rebuild it from the whole board.
 * Changes animate with DOTween, and the bar is faded up during its owner's turn or while it moves
 * and faded down otherwise.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Timers;
using DG.Tweening.Core;
using DG.Tweening;
using UnityEngine;
using Pelsara.Mirage.Data;

namespace Pelsara.Mirage.UI.Scene
{
	public class TerritoryVisuals : MonoBehaviour
	{
		[SerializeField] private PlayerType playerType;
		private Player player;


		[SerializeField] private BarSizeController barSizeController;
		[SerializeField] private Transform barTop;
		[SerializeField] private Transform barFill;
		[SerializeField] private SpriteColorGroup colorGroup;
		private float zOffset;
		private bool active;

		private ServiceReference<IGameService> gameService;
		private ServiceReference<TimerService> timerService;

		/// <summary>
		/// Current bar level in rows, from 0 up to board height minus 4; barValue holds the
		/// animated value in between.
		/// </summary>
		private int territoryValue = 0;
		private float barValue = 0;

		/// <summary>
		/// Pending one-second rebuild after a loss; IncreaseTerritory and ResetTerritory stop it
		/// first so it does not run after them.
		/// </summary>
		private Routine delayedTerritoryUpdate;

		private void Start()
		{
			// With z = 2 this gives zOffset 5, and on a board of height 10 the remote player's bar
			// is moved to z = 5.
			zOffset = 7f - transform.position.z;
			gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
			gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
		}

		protected void OnGameInitialized()
		{
			Deactivate();
			territoryValue = 0;
			SetBarValue(0f);
			player = gameService.Reference.GetPlayer(playerType);

			if (playerType == PlayerType.RemotePlayer)
			{
				Vector3 position = transform.position;
				position.z = gameService.Reference.GameBoard.Height - zOffset;
				transform.position = position;
			}

			// Sized to the highest value GetTerritoryValue can return.
			barSizeController.SetSize(gameService.Reference.GameBoard.Height - 4);
			
			GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
			resultQueue.AddResultListener<GameResumed>(OnGameResumed);
			resultQueue.AddResultListener<TileObjectAdvanced>(OnTileObjectEnterTile, IsPlayersTileObject);
			resultQueue.AddResultListener<TileObjectPushed>(OnTileObjectEnterTile, IsPlayersTileObject);
			resultQueue.AddResultListener<BuildingSpawned>(OnTileObjectEnterTile, IsPlayersTileObject);
			resultQueue.AddResultListener<HeroSpawned>(OnTileObjectEnterTile, IsPlayersTileObject);
			resultQueue.AddResultListener<UnitSpawned>(OnTileObjectEnterTile, IsPlayersTileObject);
			// A conversion of this player's object is handled like a loss, while one whose object
			// another player controls goes through the entering path.
			resultQueue.AddResultListener<TileObjectConverted>(OnTileObjectDestroyed, IsPlayersTileObject);
			resultQueue.AddResultListener<TileObjectConverted>(OnTileObjectEnterTile, IsNotPlayersTileObject);
			resultQueue.AddResultListener<TileObjectDestroyed>(OnTileObjectDestroyed, IsPlayersTileObject);
			resultQueue.AddResultListener<GenericAbilityEffectResult>(OnToadAbility, ToadAbilityValidator);
			resultQueue.AddResultListener<TurnStarted>(OnTurnStarted);

			gameService.Reference.OnLocalPlayerEndTurnEvent += OnLocalPlayerEndTurn;
		}

		protected void OnGameTerminated()
		{
			gameService.Reference.OnLocalPlayerEndTurnEvent -= OnLocalPlayerEndTurn;
			player = null;
		}

		private void OnGameResumed(GameResumed gameResult) 
		{
			ResetTerritory();
		}            

		private bool ToadAbilityValidator(GenericAbilityEffectResult gameResult) 
		{
			if (gameResult.AbilityEffectType != AbilityEffectResultTask.ToadHeroAbiltiyEffectListener.name) 
			{
				// We are not dealing with the Toad hero's ability.
				return false;
			}
			if (gameResult.AffectedTiles.Length < 2) 
			{
				// AffectedTiles[1] should specify the tile below the one in AffectedTiles[0], if available.
				// If not available, AffectedTiles should be empty. This should rarely happen (when Toad is on the lower border of the board).
				return false;
			}
			if (gameResult.AffectedTiles[0].TileObject.Controller != player) 
			{
				// Hero controlled by the other player.
				return false;
			}
			return true;
		}

		private void OnToadAbility(GenericAbilityEffectResult gameResult) 
		{
			IncreaseTerritory(gameResult.AffectedTiles[1].Coordinates.y);
		}

		private bool IsPlayersTileObject(ITileObjectResult gameResult)
		{
			return gameResult.TileObject.Controller == player;
		}

		private bool IsNotPlayersTileObject(ITileObjectResult gameResult)
		{
			return gameResult.TileObject.Controller != player;
		}

		private void OnTileObjectEnterTile(ITileResult gameResult)
		{
			IncreaseTerritory(gameResult.Tile.Coordinates.y);
		}

		private void OnTileObjectDestroyed(ITileObjectResult gameResult)
		{
			// Losses during this player's own turn are ignored; otherwise the rebuild waits one
			// second, and a later increase cancels it.
			if (gameService.Reference.ActivePlayer == player)
			{
				return;
			}

			delayedTerritoryUpdate = Routine.WaitForSeconds(1f, ResetTerritory);
		}

		private void OnTurnStarted(TurnStarted gameResult)
		{
			if (gameResult.Player == player)
			{
				Activate();
			}
			else
			{
				Deactivate();
				// When another player's turn starts, only the local player's bar is rebuilt at
				// once.
				if (player.GetPlayerType() == PlayerType.LocalPlayer)
				{
					ResetTerritory();
				}
			}
		}

		private void OnLocalPlayerEndTurn()
		{
			ResetTerritory();
		}

		/// <summary>
		/// Fades to full alpha in 0.1 s; Deactivate fades to 0.2 over 0.4 s after a 0.1 s delay.
		/// </summary>
		private void Activate()
		{
			active = true;
			DOTween.To(colorGroup.SetAlpha, colorGroup.MultipliedColor.a, 1f, 0.1f);
		}

		private void Deactivate()
		{
			active = false;
			DOTween.To(colorGroup.SetAlpha, colorGroup.MultipliedColor.a, 0.2f, 0.4f).SetDelay(0.1f);
		}

		/// <summary>
		/// The same number sets the top marker's local height and the fill's vertical scale, so 3
		/// puts the top at y = 3 with the fill scaled 3 on y.
		/// </summary>
		private void SetBarValue(float value)
		{
			barValue = value;
			Vector3 position = barTop.localPosition;
			position.y = value;
			barTop.localPosition = position;

			Vector3 scale = barFill.localScale;
			scale.y = value;
			barFill.localScale = scale;
		}

		/// <summary>
		/// Shows the bar while it moves over one second, then fades it back unless its owner is the
		/// active player when the tween ends.
		/// </summary>
		private void AnimateBarTo(float to, Ease ease)
		{
			if (!active)
			{
				Activate();
			}

			DOTween.To(SetBarValue, barValue, to, 1f)
				.SetEase(ease)
				.OnComplete(delegate
				{
					if (gameService.Reference.ActivePlayer != player)
					{
						Deactivate();
					}
				});
		}

		private void IncreaseTerritory(int yCoordinate)
		{
			if (delayedTerritoryUpdate != null)
			{
				delayedTerritoryUpdate.Stop();
			}

			int newTerritoryValue = GetTerritoryValue(yCoordinate);

			// Only raises the level; a lower or equal row leaves the bar unchanged.
			if (newTerritoryValue <= territoryValue)
			{
				return;
			}

			territoryValue = newTerritoryValue;
			AnimateBarTo(territoryValue, Ease.OutBack);
		}

		/// <summary>
		/// Recomputes the level as the best value among tiles whose object this player controls, or
		/// 0 if there are none, and animates only when it changed.
		/// </summary>
		private void ResetTerritory()
		{
			if (delayedTerritoryUpdate != null)
			{
				delayedTerritoryUpdate.Stop();
			}

			int oldTerritoryValue = territoryValue;

			territoryValue = 0;

			for (int i = 0; i < gameService.Reference.GameBoard.Count; i++)
			{
				Tile tile = gameService.Reference.GameBoard[i];
				if (tile.TileObject == null || tile.TileObject.Controller != player)
				{
					continue;
				}

				territoryValue = Mathf.Max(GetTerritoryValue(tile.Coordinates.y), territoryValue);
			}

			if (oldTerritoryValue == territoryValue)
			{
				return;
			}

			AnimateBarTo(territoryValue, Ease.OutBounce);
		}

		/// <summary>
		/// With board height 10, row 5 gives 4 for the bottom player and 10 - 5 - 1 - 1 = 3 for the
		/// other; row 0 clamps to 0, and row 9 for the bottom player clamps to 6.
		/// </summary>
		private int GetTerritoryValue(int yCoordinate)
		{
			int territoryValue = yCoordinate;

			// Mirror value based on players bottom side.
			if (player != gameService.Reference.BottomPlayer)
			{
				territoryValue = gameService.Reference.GameBoard.Height - yCoordinate - 1;
			}

			// Compesate for 0-based index (-1) and first row not playable (-1).
			return Mathf.Clamp(territoryValue - 1, 0, gameService.Reference.GameBoard.Height - 4);
		}
	}
}
