/*
 * Animates a unit's squad attacking a base. On initialize it creates an attack result group for
 * base defenders, and each matching attack starts a routine whose end calls the completion action.
 * The routine turns on the base's attack effect, sends pawns forward in rounds, refills the squad
 * between rounds, and turns the effect off after a short pause.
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
    public class UnitAttacksBaseTask : UnitResultTask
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
            attackResult = new AttackResultGroup(OnAttack, unit, TileObjectType.Base);
        }
        public override void OnReset()
        {
            attackResult.RemoveListeners();
            attackResult = null;
        }

        private void OnAttack(AttackResultGroup result, Action onFinished)
        {
            // onFinished is attached to the routine's finish event, so the result is reported done
            // only when the whole animation has ended.
            Routine attackRoutine = Routine.Start(AttackRoutine(result), this);
            attackRoutine.OnFinishedEvent += onFinished;
        }
        public IEnumerator AttackRoutine(AttackResultGroup result)
        {
            Base attackedBase = result.attackResult.Defender as Base;

            BaseVisuals baseVisuals = visualsManager.Reference.GetBaseVisuals(attackedBase);

            // The value passed is the unit's rounded world x minus one; for example x 3.4 gives 2.
            baseVisuals.ActivateAttack(Mathf.RoundToInt(unitVisuals.WorldPosition.x) - 1);

            int damage = Mathf.Min(result.attackerDamageResult.Amount, result.defenderDamageResult.Amount);
            // Rounds needed at one squad per round: if MAX_PAWNS were 8, damage 10 gives
            // ceil(1.25) = 2 rounds, and the second round takes the remaining 2 if the first took
            // 8.
            int amountOfResupplies = Mathf.CeilToInt(damage / (float)Squad.MAX_PAWNS);
            bool isLocalPlayer = unit.Controller.GetPlayerType() == PlayerType.LocalPlayer;
            // The local player's pawns run toward +z and the opponent's toward -z; the target
            // point is 0.7 units ahead of the unit.
            Vector3 attackDirection = new Vector3(0f, 0f, isLocalPlayer ? 1 : -1);
            Vector3 attackPosition = unitVisuals.WorldPosition + (attackDirection * 0.7f);

            for (int i = 0; i < amountOfResupplies; i++)
            {
                Pawn[] pawns = squad.TakePawns(damage);
                damage -= pawns.Length;

                for (int p = 0; p < pawns.Length; p++)
                {
                    Routine.Start(DoSingleAttack(pawns[p], attackPosition));
                    yield return new WaitForSeconds(0.04f);
                }

                if (i < amountOfResupplies - 1)
                    yield return squad.FullResupply(attackDirection, 0.004f);
            }

            yield return new WaitForSeconds(0.5f);
            baseVisuals.DeactivateAttack();
        }
        /// <summary>
        /// The pawn runs to the target and is removed when it arrives; callers do not wait on this
        /// routine.
        /// </summary>
        private IEnumerator DoSingleAttack(Pawn pawn, Vector3 movePosition)
        {
            yield return Routine.Start(pawn.MovePawn(movePosition, true));
            pawn.KillPawn();
        }
    }
}
