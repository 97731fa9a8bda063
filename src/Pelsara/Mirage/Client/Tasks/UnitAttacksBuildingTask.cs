/*
 * Animates a unit's squad attacking a building. Each matching attack starts a routine that sends
 * pawns toward the building in rounds and starts the building's attack effect once the first pawn
 * is on its way. It refills the squad between rounds, then requests a top-up if needed, stops the
 * effect and refreshes the strength indicator. The completion action fires when that routine ends.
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
    public class UnitAttacksBuildingTask : UnitResultTask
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
            attackResult = new AttackResultGroup(OnAttack, unit, TileObjectType.Building);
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

            Building attackedBuilding = result.attackResult.Defender as Building;
            BuildingVisuals buildingVisuals = visualsManager.Reference.GetBuildingVisuals(attackedBuilding);

            int damage = Mathf.Min(result.attackerDamageResult.Amount, result.defenderDamageResult.Amount);
            int amountOfResupplies = Mathf.CeilToInt(damage / (float)Squad.MAX_PAWNS);

            // Points from the building to the unit, so pawns are taken facing the opposite way,
            // toward the building.
            Vector3 attackDirection = (unitVisuals.WorldPosition - buildingVisuals.transform.position).normalized;
            for (int i = 0; i < amountOfResupplies; i++)
            {
                Pawn[] pawns = squad.TakePawns(damage, -attackDirection);
                // Subtracting the pawns taken means later rounds take only the damage that
                // remains; launches are 0.03 s apart.
                damage -= pawns.Length;

                for (int p = 0; p < pawns.Length; p++)
                {
                    Routine.Start(DoSingleAttack(pawns[p], buildingVisuals.transform.position, 0.3f));
                    yield return new WaitForSeconds(0.03f);

                    // This is checked after the first wait, so the building's effect starts 0.03 s
                    // after the first pawn leaves rather than before it.
                    if (p == 0)
                    {
                        buildingVisuals.BuildingObject.AttackStart();
                    }
                }

                if (i < amountOfResupplies - 1)
                    yield return squad.FullResupply(attackDirection, 0.004f);
            }

            yield return new WaitForSeconds(0.3f);
            yield return new WaitForRoutines(routineWaitList);

            if (squad.IsResupplyNeeded())
                squad.RequestResupply();

            buildingVisuals.BuildingObject.AttackStop();
            unitVisuals.UpdateStrengthIndicator();
        }
        /// <summary>
        /// Each pawn closes to within distanceToPosition of the target with an ease-out, 0.3 units
        /// at the call site, and is then removed.
        /// </summary>
        private IEnumerator DoSingleAttack(Pawn pawn, Vector3 movePosition, float distanceToPosition)
        {
            yield return Routine.Start(pawn.MoveAttack(movePosition, distanceToPosition, DG.Tweening.Ease.OutQuad));
            pawn.KillPawn();
        }
    }
}
