using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

/// <summary>
/// Creates unit visuals when a game loads, both for units already on the board and for later
/// UnitSpawned results. Releases them all when the game ends.
/// </summary>
public class UnitVisualizationController : MonoBehaviour
{
	[SerializeField] private Transform fieldAnchor;

	private ServiceReference<VisualsManager> visualsManager;
	private ServiceReference<IGrid> grid;
	private ServiceReference<IGameService> gameService;

	#region MONOBEHAVIOUR
	private void Start()
	{
		// Removed in OnDestroy, so the game service must still resolve there.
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
		// Added on every game load. The units already present are spawned below without waiting
		// for any result.
		queue.AddResultListener<UnitSpawned>(OnUnitSpawned);
        
        List<Unit> units = TileObject<Unit>.GetAll();
		for(int i = 0; i < units.Count; i += 1)
		{
			// Skip over all units outside the arena (or hidden)
			if(units[i].LastTile == null)
			{
				continue;
			}
			
			// Spawn all units in the map
			UnitVisuals unit = SpawnUnit(units[i], units[i].LastTile, null);
			// If the creature is effected by the status effects, start them playing
			if(units[i].HasStatusEffect(StatusEffect.Frozen))
			{
				// The visuals of a frozen unit must carry a FrozenEffectListener.
				FrozenEffectListener frozenEffect = unit.GetComponent<FrozenEffectListener>();
				frozenEffect.DisplayFrozenEffect(null);
			}
			if(units[i].HasStatusEffect(StatusEffect.Poisoned))
			{
				// Prepare effect position
				Vector3 position = grid.Reference.CoordinatesToWorldPosition(units[i].LastTile.Coordinates);
				// Spawn effect
				PoolMember particle = SimplePool.SpawnType(VisualEffectsPoolType.GenericPoisonStatusEffect, position);
				// The pooled poison effect must carry PlayStatusEffect. The coroutine runs on the
				// particle and stops if that object is deactivated.
				PlayStatusEffect tilePoison = particle.GetComponent<PlayStatusEffect>();
				tilePoison.StartCoroutine(tilePoison.TriggerStartEffectRoutine(units[i].LastTile, 0f));
			}
		}
	}

	/// <summary>
	///	On game terminated handler
	/// </summary>
	private void OnGameTerminated()
	{
		// Remove all active unit visuals
		this.visualsManager.Reference.ReleaseAllUnitVisuals();
	}
	
	/// <summary>
	/// The onFinished callback is handed to the visuals' OnSpawn unchanged.
	/// </summary>
	public void OnUnitSpawned(UnitSpawned gameResult, System.Action onFinished)
	{
		// Pass on the duty to spawn the unit to another function
		SpawnUnit(gameResult.Unit, gameResult.Tile, onFinished);
	}

	private UnitVisuals SpawnUnit(Unit unit, Tile location, System.Action onFinished)
	{
		// Spawn rotation depending from which side the unit belongs to
		Quaternion spawnRotation = (unit.Controller == gameService.Reference.LocalPlayer) ? 
			Quaternion.identity : 
			Quaternion.Euler(0f, 180f, 0f);
		
		Vector3 spawnLocation = this.grid.Reference.CoordinatesToWorldPosition(location.Coordinates);
		
		// Get unit visuals object
		UnitVisuals unitVisuals = this.visualsManager.Reference.GetUnitVisuals(unit);
		// Activated before OnSpawn runs, whatever state the manager returned the object in.
		unitVisuals.gameObject.SetActive(true);

		// Spawn unit
		unitVisuals.OnSpawn(spawnLocation, spawnRotation, onFinished);
		
		return unitVisuals;
	}
}
