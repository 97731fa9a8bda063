/*
 * Animates a unit's squad attacking a hero. The hero first turns toward the squad. In each round
 * the taken pawns all advance at once, the hero plays its attack, and after its impact time every
 * pawn of the round is removed; the squad is refilled between rounds. Afterwards the hero turns
 * back along the z axis, the squad requests a top-up if needed and the strength indicator updates.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class UnitAttacksHeroTask : UnitResultTask
    {
        Squad squad;
        AttackResultGroup attackResult;

        protected override void OnCreate()
        {
            base.OnCreate();
            squad = GetComponent<Squad>();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            attackResult = new AttackResultGroup(OnAttack, unit, TileObjectType.Hero);
        }
        public override void OnReset()
        {
            attackResult.RemoveListeners();
            attackResult = null;
        }

        private void OnAttack(AttackResultGroup result, Action onFinished)
        {
            Routine attackRoutine = Routine.Start(AttackRoutine(result), this);
            attackRoutine.OnFinishedEvent += onFinished;
        }


        public IEnumerator AttackRoutine(AttackResultGroup result)
        {
            List<Routine> routineWaitList = new List<Routine>();

            Hero attackedHero = result.attackResult.Defender as Hero;
            HeroVisuals heroVisuals = visualsManager.Reference.GetHeroVisuals(attackedHero);

            int damage = Mathf.Min(result.attackerDamageResult.Amount, result.defenderDamageResult.Amount);
            int amountOfResupplies = Mathf.CeilToInt(damage / (float)Squad.MAX_PAWNS);

            // Points from the hero to the unit; the hero looks along it toward the attackers, and
            // the pawns move against it, toward the hero.
            Vector3 attackDirection = (unitVisuals.WorldPosition - heroVisuals.WorldPosition).normalized;
            heroVisuals.SpawnedPawn.LookAt(attackDirection, 0.5f);

            for (int i = 0; i < amountOfResupplies; i++)
            {
                Pawn[] pawns = squad.TakePawns(damage, -attackDirection);
                damage -= pawns.Length;

                for (int p = 0; p < pawns.Length; p++)
                {
                    // Each later pawn moves further: pawn 0 moves 0.3 units and pawn 2 moves 0.38,
                    // which spreads the line. All pawns start together, with no wait between them.
                    Routine.Start(DoSingleAttack(pawns[p], pawns[p].transform.position - attackDirection * (0.3f + (p * 0.04f))));
                }
                
                heroVisuals.SpawnedPawn.Attack();
                // Pawns are removed here at the hero's impact time rather than in DoSingleAttack,
                // which only moves them linearly.
                yield return new WaitForSeconds(heroVisuals.SpawnedPawn.ImpactTime);
                
                for (int p = 0; p < pawns.Length; p++)
                {
                    pawns[p].KillPawn();
                }

                if (i < amountOfResupplies - 1)
                    yield return squad.FullResupply(attackDirection, 0.004f);
            }

            bool isLocalPlayer = unit.Controller.GetPlayerType() == PlayerType.LocalPlayer;
            // When the attacking unit belongs to the local player the hero ends facing -z;
            // otherwise it ends facing +z.
            Vector3 opponentDirection = new Vector3(0f, 0f, isLocalPlayer ? -1 : 1);
            heroVisuals.SpawnedPawn.LookAt(opponentDirection, 0.5f);

            yield return new WaitForRoutines(routineWaitList);
            if (squad.IsResupplyNeeded())
                squad.RequestResupply();

            unitVisuals.UpdateStrengthIndicator();
        }
        private IEnumerator DoSingleAttack(Pawn pawn, Vector3 movePosition)
        {
            yield return Routine.Start(pawn.MoveAttack(movePosition, 0f, DG.Tweening.Ease.Linear));
        }
    }
}
