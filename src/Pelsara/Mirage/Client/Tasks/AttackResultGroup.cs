/*
 * Collects one attack from the game result queue as a chain of results, then hands the filled
 * group to a callback. The constructor listens only for TileObjectAttacked results in which this
 * tile object attacks a defender of the given type. Each match then listens for the next two
 * TileObjectDamaged results, and after those for the next two TileObjectStrengthChanged results.
 * The firstEventReceived flag counts within each pair and is cleared after the second event, so
 * the next phase starts from a clean count.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using System;

namespace Pelsara.Mirage.Client.Tasks
{

	public class AttackResultGroup:ResultGroup<AttackResultGroup>
	{
		public TileObjectAttacked attackResult;

		public TileObjectDamaged attackerDamageResult;

		public TileObjectDamaged defenderDamageResult;
		
		private TileObject tileObject;
		
		private TileObjectType defenderType;
		
		private bool firstEventReceived;

		public AttackResultGroup(Action<AttackResultGroup, Action> callback, TileObject tileObject, TileObjectType defenderType) : base(callback) 
		{
			this.tileObject = tileObject;
			this.defenderType = defenderType;
			resultQueue.AddResultListener<TileObjectAttacked>(OnAttack, IsUnitAttack);
		}

		public override void RemoveListeners() 
		{
			resultQueue.RemoveResultListener<TileObjectAttacked>(OnAttack, IsUnitAttack);
		}
		
		private bool IsUnitAttack(TileObjectAttacked gameResult) 
		{
			return gameResult.TileObject == tileObject && gameResult.Defender.Type == defenderType;
		}
		
		private void OnAttack(TileObjectAttacked gameResult) 
		{
			attackResult = gameResult;
			resultQueue.AddResultListener<TileObjectDamaged>(OnDamage);
		}
		
		/// <summary>
		/// This listener has no filter, so the first damaged result to arrive fills
		/// attackerDamageResult and the second fills defenderDamageResult, whichever objects they
		/// concern.
		/// </summary>
		private void OnDamage(TileObjectDamaged gameResult) 
		{
			if ( !firstEventReceived ) 
			{
				firstEventReceived = true;
				attackerDamageResult = gameResult;
				return;
			}
			firstEventReceived = false;
			defenderDamageResult = gameResult;
			resultQueue.RemoveResultListener<TileObjectDamaged>(OnDamage);
			resultQueue.AddResultListener<TileObjectStrengthChanged>(OnStrengthChanged);
		}
		
		/// <summary>
		/// The first strength change releases the queue at once. The second passes onFinished to
		/// the callback, so the group's consumer decides when the queue moves on.
		/// </summary>
		private void OnStrengthChanged(TileObjectStrengthChanged gameResult, Action onFinished) 
		{
			if ( !firstEventReceived ) 
			{
				firstEventReceived = true;
				onFinished();
				return;
			}
			firstEventReceived = false;
			callback(this, onFinished);
			resultQueue.RemoveResultListener<TileObjectStrengthChanged>(OnStrengthChanged);
		}
	}
}
