/*
 * Places tile visuals when a game starts and releases them when it ends. It subscribes to the game
 * service events in Start and unsubscribes in OnDestroy. On initialization, each board tile except
 * one holding a Base unit gets visuals from VisualsManager. These are parented to fieldAnchor,
 * moved to the grid's world position for the tile, displayed and then activated.
 */
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Pooling;

namespace Pelsara.Mirage.Graphics
{
  public class TileVisualsController : MonoBehaviour
  {
    [SerializeField]
    private Transform fieldAnchor;

    private ServiceReference<VisualsManager>  visualsManager    = new ServiceReference<VisualsManager>();
    private ServiceReference<Client.IGameService>      gameService       = new ServiceReference<Client.IGameService>();
    private ServiceReference<IGrid>         grid              = new ServiceReference<IGrid>();

    void Start ()
    {
      gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
      gameService.Reference.OnGameTerminatedEvent  += OnGameTerminated;
    }

    private void OnDestroy ()
    {
      gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
      gameService.Reference.OnGameTerminatedEvent  -= OnGameTerminated;
    }

    private void OnGameInitialized ()
    {
      for (int i = 0; i < gameService.Reference.GameBoard.Count; i++)
      {
        var tile = gameService.Reference.GameBoard[i];

        ShowTile (tile);
      }
    }

    private void OnGameTerminated ()
    {
      visualsManager.Reference.ReleaseAllTileVisuals();
    }

    private void ShowTile (Client.Board.Tile tile)
    {
      // Tiles holding a Base unit get no tile visuals.
      if (tile.Unit != null && tile.Unit.UnitTypes.Contains (Configs.Units.UnitType.Base))
          return;
      
      var tilePosition = grid.Reference.CoordinatesToWorldPosition (tile.Coordinates);
      var tileVisuals  = visualsManager.Reference.GetTileVisuals(tile);

      tileVisuals.transform.SetParent (fieldAnchor);
      tileVisuals.transform.position = tilePosition;
          
      tileVisuals.Display ();
      tileVisuals.gameObject.SetActive (true);
    }
  }
}
