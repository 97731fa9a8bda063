/*
 * Flips the board grid for whichever local player is not the bottom player. When gameplay begins,
 * it moves the grid's translation to the far board corner and turns the grid 180 degrees about the
 * vertical axis. In every case it adds a one-unit offset on x.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.StateMachine.Game;
using UnityEngine;

public class GridTransformController : MonoBehaviour
{
    private ServiceReference<GameStateMachine> gameStateMachine;
    private ServiceReference<IGameService> gameService;
    private ServiceReference<IGrid> grid;
    
    private void Start()
    {
        // The handler is attached in Start, so it fires only for gameplay entries that happen
        // after this component has started.
        gameStateMachine.Reference.GetState<Pelsara.Mirage.StateMachine.Game.GameplayState>()
            .OnEnterEvent += OnGameplayStart;
    }

    private void OnGameplayStart()
    {
        bool shouldTransform = gameService.Reference.LocalPlayer != gameService.Reference.BottomPlayer;
        // Width and Height minus one give the last column and row index. For example, an 8 by 8
        // board with unit size 1 yields (7, 0, 7) here, then (8, 0, 7) after the x offset below.
        int boardWidth = gameService.Reference.GameBoard.Width - 1;
        int boardHeight = gameService.Reference.GameBoard.Height - 1;

        Vector3 translation = shouldTransform
            ? new Vector3(boardWidth * grid.Reference.UnitWidth, 0f, boardHeight * grid.Reference.UnitHeight)
            : Vector3.zero;
        translation += new Vector3(1f, 0f, 0f);

        Vector3 rotation = shouldTransform ? new Vector3(0f, 180f, 0f) : Vector3.zero;

        grid.Reference.Translation = translation;
        grid.Reference.Rotation = rotation;
    }
}
