/*
 * Shows damage to a squad that comes from something other than an attack. The nested ResultGroup
 * watches the game result queue for this tile object. While an attack involving it is in progress,
 * its damaged and strength-changed results are absorbed without a callback. Otherwise a
 * TileObjectDamaged result records the amount, and the next strength change for the object calls
 * OnUnitDamage. That call removes that many pawns one by one, updates the strength indicator,
 * waits for resupply and only then releases the queue.
 */
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Framework.Attributes;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{

	public class GenericUnitDamageTask:TileObjectResultTask
	{
		private ServiceReference<IGameService> gameService;
		
		[SerializeField]
		private StrengthIndicatorSubPrefab strengthIndicator;
		
		private Squad squad;
		
		private ResultGroup resultGroup;
		
		protected override void OnCreate()
		{
			base.OnCreate();
			squad = GetComponent<Squad>();
		}
		
		protected override void OnInitialize() 
		{
			resultGroup = new ResultGroup(OnUnitDamage, tileObject);
		}
		
		public override void OnReset() 
		{
			resultGroup.RemoveListeners();
		}
		
		/// <summary>
		/// onFinished hangs on the outer routine, so the queue resumes only after pawn removal and
		/// resupply have both completed.
		/// </summary>
		private void OnUnitDamage(ResultGroup result, System.Action onFinished) 
		{
			var routine = Routine.Start(DirectDamageSequence(result));
			routine.OnFinishedEvent += onFinished;
		}
		private IEnumerator DirectDamageSequence(ResultGroup result)
		{
			yield return Routine.Start(RemovePawns(result.damage));
			yield return squad.RequestResupply();
		}
		
		/// <summary>
		/// The indicator counts down from TotalPawns once per taken pawn: if TotalPawns reads 5 and
		/// TakePawns returns three pawns, it shows 4, 3 and 2.
		/// </summary>
		private IEnumerator RemovePawns(int amount) 
		{
			var pendingPawns = squad.TakePawns(amount);
			var routineWaitList = new List<Routine>();
			var strength = squad.TotalPawns;
			for ( int i = 0; i < pendingPawns.Length; i++ ) 
			{
				routineWaitList.Add(pendingPawns[i].KillPawn());
				strengthIndicator.Instance.SetStrengthValue(--strength);
				// Each kill starts 0.05 seconds after the previous one, and the kills overlap
				// rather than run one after another.
				yield return new WaitForSeconds(0.05f);
			}
			// Waits for every kill routine started above, so the sequence does not end while a
			// pawn is still dying.
			yield return new WaitForRoutines(routineWaitList);
		}
		
		/// <summary>
		/// Derives from the ResultGroup in the global namespace and not from this nested class
		/// itself.
		/// </summary>
		public class ResultGroup:global::ResultGroup<ResultGroup>
		{
			private ServiceReference<IGameService> gameService;

			public TileObjectAttacked attackResult;

			public int damage;
			
			private TileObject tileObject;
			
			private bool attackMode;
			
			private bool firstEventReceived;

			public ResultGroup(Action<ResultGroup, Action> callback, TileObject tileObject) : base(callback) 
			{
				this.tileObject = tileObject;
				resultQueue.AddResultListener<TileObjectAttacked>(OnAttack, IsUnitAttack);
				resultQueue.AddResultListener<TileObjectDamaged>(OnNonAttackDamage, IsNonAttackResult);
			}

			public override void RemoveListeners() 
			{
				resultQueue.RemoveResultListener<TileObjectAttacked>(OnAttack, IsUnitAttack);
				resultQueue.RemoveResultListener<TileObjectDamaged>(OnNonAttackDamage, IsNonAttackResult);
			}
			
			private bool IsUnitAttack(TileObjectAttacked gameResult) 
			{
				// Matches attacks in which this object is either the attacker or the defender.
				return gameResult.TileObject == tileObject || gameResult.Defender == tileObject;
			}
			
			private void OnAttack(TileObjectAttacked gameResult) 
			{
				// Setting attackMode makes IsNonAttackResult reject this object's results until
				// the attack sequence is over.
				attackMode = true;
				resultQueue.AddResultListener<TileObjectDamaged>(OnAttackDamage);
			}
			
			/// <summary>
			/// This listener is unfiltered and counts two damaged results of any origin. After the
			/// second it moves on to strength changes.
			/// </summary>
			private void OnAttackDamage(TileObjectDamaged gameResult) 
			{
				if ( !firstEventReceived ) 
				{
					firstEventReceived = true;
					return;
				}
				firstEventReceived = false;
				resultQueue.RemoveResultListener<TileObjectDamaged>(OnAttackDamage);
				resultQueue.AddResultListener<TileObjectStrengthChanged>(OnAttackStrengthChanged);
			}
			
			private void OnAttackStrengthChanged(TileObjectStrengthChanged gameResult) 
			{
				if ( !firstEventReceived ) 
				{
					firstEventReceived = true;
					return;
				}
				// Clears attack mode only after the second strength change, so both strength
				// results of the attack are kept away from the non-attack path.
				attackMode = false;
				firstEventReceived = false;
				resultQueue.RemoveResultListener<TileObjectStrengthChanged>(OnAttackStrengthChanged);
			}
			
			/// <summary>
			/// Used as the filter for both damaged and strength-changed results, which is why it
			/// takes the shared result interface.
			/// </summary>
			private bool IsNonAttackResult(ITileObjectResult gameResult) 
			{
				return !attackMode && gameResult.TileObject == tileObject;
			}
			
			private void OnNonAttackDamage(TileObjectDamaged gameResult) 
			{
				damage = gameResult.Amount;
				// A new strength listener is added for each non-attack damage, and it removes
				// itself on the first matching strength change.
				resultQueue.AddResultListener<TileObjectStrengthChanged>(OnNonAttackStrengthChanged, IsNonAttackResult);
			}
			
			private void OnNonAttackStrengthChanged(TileObjectStrengthChanged gameResult, System.Action onFinished) 
			{
				resultQueue.RemoveResultListener<TileObjectStrengthChanged>(OnNonAttackStrengthChanged, IsNonAttackResult);
				// damage still holds the amount from the damaged result that came before this
				// strength change.
				callback(this, onFinished);
			}
		}
	}
}
