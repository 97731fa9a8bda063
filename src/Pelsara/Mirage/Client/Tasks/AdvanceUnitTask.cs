/*
 * Plays a unit's move when the game result queue reports that its tile object advanced.
 * OnInitialize subscribes to TileObjectAdvanced results filtered by IsResultForMe, and OnReset
 * unsubscribes with the same handler and filter, so the two calls must stay matched. Each accepted
 * result moves the squad to the target tile's world position while a per-unit-type sound plays.
 * The queue's onFinished goes to the squad move, so the next result waits until the move ends.
 */
using Pelsara.Framework.Attributes;
using UnityEngine;
using Pelsara.Mirage.Graphics;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs.Units;
using AudioGroup = Pelsara.Framework.Audio.AudioGroup;
using Pelsara.Mirage.Client.Results;
using Pelsara.Framework.Routines;

namespace Pelsara.Mirage.Client.Tasks
{

	public class AdvanceUnitTask:TileObjectResultTask
	{
		private ServiceReference<IGameService> gameService;
		
		private ServiceReference<IGrid> grid;
		
		/// <summary>
		/// Holds one audio group per UnitType value, indexed by the enum's integer value; a null
		/// slot means that unit type moves silently.
		/// </summary>
		[EnumAsIndex(typeof(UnitType))][SerializeField]
		private AudioGroup[] moveAudio;
		
		private Squad squad;
		
		private UnitVisuals unitVisuals;
		
		protected override void OnCreate()
		{
			base.OnCreate();
			
			squad = GetComponent<Squad>();
			unitVisuals = GetComponent<UnitVisuals>();
		}

		protected override void OnInitialize() 
		{
			var resultQueue = gameService.Reference.GameResultQueue;
			resultQueue.AddResultListener<TileObjectAdvanced>(OnTileObjectAdvanced, IsResultForMe);
		}

		public override void OnReset() 
		{
			var resultQueue = gameService.Reference.GameResultQueue;
			resultQueue.RemoveResultListener<TileObjectAdvanced>(OnTileObjectAdvanced, IsResultForMe);
		}
		
		private void OnTileObjectAdvanced(TileObjectAdvanced gameResult, System.Action onFinished) 
		{
			MoveUnit(gameResult.Tile, onFinished);
		}
		
		private void MoveUnit(Tile target, System.Action onFinished) 
		{
			var position = grid.Reference.CoordinatesToWorldPosition(target.Coordinates);
			// Unity's Vector3 equality is approximate, so a unit already on the target tile
			// releases the queue at once, with no sound and no movement.
			if ( unitVisuals.WorldPosition == position ) {
				onFinished();
				return;
			}
			var moveAudioGroup = moveAudio[(int)unitVisuals.UnitType];
			if ( moveAudioGroup != null ) {
				moveAudioGroup.PlayRandom();
			}
			var loopRoutine = squad.MoveTo(position, onFinished);
			// The sound is stopped from the move routine's finished event, so it lasts exactly as
			// long as the movement.
			loopRoutine.OnFinishedEvent += () => {
				if ( moveAudioGroup != null ) {
					moveAudioGroup.Stop();
				}
			};
		}
	}
}
