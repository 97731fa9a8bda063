using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using UnityEngine;

public class BuildingVisualizationController : MonoBehaviour
{
	[SerializeField] private Transform fieldAnchor;

	private ServiceReference<VisualsManager> visualsManager;
	private ServiceReference<IGrid> grid;
	private ServiceReference<IGameService> gameService;

	#region MONOBEHAVIOUR
	private void Start()
	{
		// These subscriptions are undone in OnDestroy. Keep both pairs matched so a destroyed
		// controller is not called.
		this.gameService.Reference.OnGameLoadedEvent += OnGameLoaded;
		this.gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
	}

	private void OnDestroy()
	{
		this.gameService.Reference.OnGameLoadedEvent -= OnGameLoaded;
		this.gameService.Reference.OnGameTerminatedEvent -= OnGameTerminated;
	}
	#endregion

	/// <summary>
	///	On game loaded handler
	/// </summary>
	private void OnGameLoaded()
	{
		// Spawn already spawned instances
		GameResultQueue queue = this.gameService.Reference.GameResultQueue;
		// Later spawns arrive through this listener. Buildings already on the board when the game
		// loads are drawn directly below, with no completion callback.
		queue.AddResultListener<BuildingSpawned>(OnBuildingSpawned);
        
        List<Building> buildings = TileObject<Building>.GetAll();
		for(int i = 0; i < buildings.Count; i += 1)
		{
			// Skip over all buildings outside the arena (or hidden)
			if(buildings[i].LastTile == null)
			{
				// A building with no LastTile has no coordinates to place a visual at, so it gets
				// no visual here.
				continue;
			}
			
			// Spawn all buildings in the map
			SpawnBuilding(buildings[i], buildings[i].LastTile, null);
		}
	}

	/// <summary>
	///	On game terminated handler
	/// </summary>
	private void OnGameTerminated()
	{
		// Remove all active building visuals
		this.visualsManager.Reference.ReleaseAllBuildingVisuals();
	}
	
	public void OnBuildingSpawned(BuildingSpawned gameResult, System.Action onFinished)
	{
		// Pass on the duty to spawn the building to another function
		SpawnBuilding(gameResult.Building, gameResult.Tile, onFinished);
	}

	/// <summary>
	/// onFinished is null on the load path and is only hooked to the spawn routine's end event.
	/// </summary>
	private void SpawnBuilding(Building building, Tile location, System.Action onFinished)
	{
		Vector3 spawnLocation = this.grid.Reference.CoordinatesToWorldPosition(location.Coordinates);

		// Get building visuals object
		BuildingVisuals buildingVisuals = this.visualsManager.Reference.GetBuildingVisuals(building);
		// The visual is activated before OnSpawn positions it and starts the spawn effect.
		buildingVisuals.gameObject.SetActive(true);

		// Spawn building
		buildingVisuals.OnSpawn(spawnLocation, Quaternion.identity, onFinished);
	}

	/// <summary>
	///	If the tile object is building 
	/// </summary>
	private bool IsTileObjectBuilding(IBuildingResult gameResult)
	{
		return gameResult.Building != null;
	}
}
