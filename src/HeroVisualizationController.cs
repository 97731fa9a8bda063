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
/// Shows hero visuals on the board when a game loads and as heroes spawn, and releases them all
/// when the game ends.
/// </summary>
public class HeroVisualizationController : MonoBehaviour
{
	[SerializeField] private Transform fieldAnchor;

	private ServiceReference<VisualsManager> visualsManager;
	private ServiceReference<IGrid> grid;
	private ServiceReference<IGameService> gameService;

	#region MONOBEHAVIOUR
	private void Start()
	{
		// The game service must be registered before Start and still registered in OnDestroy.
		// Otherwise Reference returns null and these lines throw.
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
		// Heroes spawned from now on arrive through OnHeroSpawned. The loop below spawns the
		// heroes that are already on the board.
		queue.AddResultListener<HeroSpawned>(OnHeroSpawned);
        
        List<Hero> heroes = TileObject<Hero>.GetAll();
		for(int i = 0; i < heroes.Count; i += 1)
		{
			// Skip over all heroes outside the arena (or hidden)
			if(heroes[i].LastTile == null)
			{
				continue;
			}
			
			// Spawn all heroes in the map
			HeroVisuals hero = SpawnHero(heroes[i], heroes[i].LastTile, null);
			// If the creature is effected by the status effects, start them playing
			if(heroes[i].HasStatusEffect(StatusEffect.Frozen))
			{
				FrozenEffectListener frozenEffect = hero.GetComponent<FrozenEffectListener>();
				// No callback is passed because nothing waits on this effect during load.
				frozenEffect.DisplayFrozenEffect(null);
			}
			if(heroes[i].HasStatusEffect(StatusEffect.Poisoned))
			{
				// Prepare effect position
				Vector3 position = grid.Reference.CoordinatesToWorldPosition(heroes[i].LastTile.Coordinates);
				// Spawn effect
				PoolMember particle = SimplePool.SpawnType(VisualEffectsPoolType.GenericPoisonStatusEffect, position);
				PlayStatusEffect tilePoison = particle.GetComponent<PlayStatusEffect>();
				// The routine runs on the pooled effect's own component, so it stops if that
				// object is disabled.
				tilePoison.StartCoroutine(tilePoison.TriggerStartEffectRoutine(heroes[i].LastTile, 0f));
			}
		}
	}

	/// <summary>
	///	On game terminated handler
	/// </summary>
	private void OnGameTerminated()
	{
		// Remove all active hero visuals
		this.visualsManager.Reference.ReleaseAllHeroVisuals();
	}
	
	/// <summary>
	/// Result listener. onFinished is passed on to the visuals' OnSpawn.
	/// </summary>
	public void OnHeroSpawned(HeroSpawned gameResult, System.Action onFinished)
	{
		// Pass on the duty to spawn the hero to another function
		SpawnHero(gameResult.Hero, gameResult.Tile, onFinished);
	}

	/// <summary>
	/// Shows the hero's visuals at the tile's world position. The local player's heroes keep the
	/// default facing; all others are turned 180 degrees about the vertical axis.
	/// </summary>
	private HeroVisuals SpawnHero(Hero hero, Tile location, System.Action onFinished)
	{
		// Spawn rotation depending from which side the unit belongs to
		Quaternion spawnRotation = (hero.Controller == gameService.Reference.LocalPlayer) ? 
			Quaternion.identity : 
			Quaternion.Euler(0f, 180f, 0f);
		
		Vector3 spawnLocation = this.grid.Reference.CoordinatesToWorldPosition(location.Coordinates);

		// Get hero visuals object
		HeroVisuals heroVisuals = this.visualsManager.Reference.GetHeroVisuals(hero);
		heroVisuals.gameObject.SetActive(true);

		// Spawn hero
		heroVisuals.OnSpawn(spawnLocation, spawnRotation, onFinished);

		return heroVisuals;
	}

	/// <summary>
	///	If the tile object is unit 
	/// </summary>
	private bool IsTileObjectHero(IHeroResult gameResult)
	{
		return gameResult.Hero != null;
	}
}
