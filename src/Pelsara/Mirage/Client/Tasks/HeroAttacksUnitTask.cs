/*
 * Animates this task's hero cutting through a unit's squad when an attack result against a unit
 * arrives; it is wired through an AttackResultGroup for TileObjectType.Unit like the other hero
 * attack tasks. AttackRoutine steps the hero 0.45 units toward the unit, then strikes in rounds.
 * Each round takes pawns from the squad and kills them after the hero's ImpactTime, with a full
 * resupply between rounds. A final resupply is requested only if the squad still needs one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Audio;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Pooling;

using DG.Tweening;
using System.Linq;

namespace Pelsara.Mirage.Client.Tasks
{
    public class HeroAttacksUnitTask : HeroResultTask
    {
        private AttackResultGroup attackResult;


        public HeroAttacksUnitTask() : base() { }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            attackResult = new AttackResultGroup(OnAttack, hero, TileObjectType.Unit);
        }

        public override void OnReset()
        {
            attackResult.RemoveListeners();
            attackResult = null;
        }

        private void OnAttack(AttackResultGroup result, Action onFinished)
        {
            var routine = Routine.Start(AttackRoutine(result), this);
            routine.OnFinishedEvent += onFinished;
        }

        public IEnumerator AttackRoutine(AttackResultGroup result)
        {
            var attackedUnit = (Unit)result.attackResult.Defender;
            var unitVisuals = visualsManager.Reference.GetUnitVisuals(attackedUnit);
            // Only the smaller of the two damage amounts is shown as pawns lost.
            var damage = Mathf.Min(result.attackerDamageResult.Amount, result.defenderDamageResult.Amount);
            // There is one round per squad's worth of pawns, rounded up: if Squad.MAX_PAWNS were
            // 5, damage 7 would give 2 rounds.
            var amountOfResupplies = Mathf.CeilToInt((float)damage / Squad.MAX_PAWNS);
            var attackDirection = (unitVisuals.WorldPosition - heroVisuals.WorldPosition).normalized;

            yield return heroVisuals.SpawnedPawn.MovePawn(heroVisuals.WorldPosition + attackDirection * 0.45f, Ease.Linear);

            for (int i = 0; i < amountOfResupplies; i++)
            {
                var pawns = unitVisuals.Squad.TakePawns(damage, -attackDirection);
                // Subtracting the pawns actually taken makes later rounds ask only for what
                // remains.
                damage -= pawns.Length;

                heroVisuals.SpawnedPawn.Attack();

                yield return new WaitForSeconds(heroVisuals.SpawnedPawn.ImpactTime);

                foreach (var pawn in pawns)
                {
                    pawn.KillPawn();
                }

                // The last round skips the full resupply and leaves any refill to the closing
                // IsResupplyNeeded check.
                if (i < amountOfResupplies - 1)
                {
                    yield return unitVisuals.Squad.FullResupply(attackDirection, 0.004f);
                }
            }

            if (unitVisuals.Squad.IsResupplyNeeded()) yield return unitVisuals.Squad.RequestResupply();
        }
    }
}
