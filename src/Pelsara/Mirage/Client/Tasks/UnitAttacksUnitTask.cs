/*
 * Animates one unit's squad fighting another unit's squad. In each round the routine pairs the
 * closest attacker and defender pawns, sends each attacker at its partner so that both are
 * removed, and refills both squads between rounds. It then waits for every pair to finish and
 * requests top-ups: always for the defender, and for the attacker only when needed. Last, it
 * refreshes both strength indicators.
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
    public class UnitAttacksUnitTask : UnitResultTask
    {
        ServiceReference<IGameService> gameService;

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
            attackResult = new AttackResultGroup(OnAttack, unit, TileObjectType.Unit);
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
            Unit unitDefender = result.attackResult.Defender as Unit;

            UnitVisuals defenderVisuals = visualsManager.Reference.GetUnitVisuals(unitDefender);

            int damage = Mathf.Min(result.attackerDamageResult.Amount, result.defenderDamageResult.Amount);
            // If MAX_PAWNS were 8, damage 17 gives 3 rounds. Damage is not decremented here; the
            // number of pairs per round comes from TakeClosestAttackPairs.
            int amountOfResupplies = Mathf.CeilToInt(damage / (float)Squad.MAX_PAWNS);

            Vector3 attackDirection = (unitVisuals.WorldPosition - defenderVisuals.WorldPosition).normalized;
            for (int i = 0; i < amountOfResupplies; i++)
            {
                Squad.AttackPair[] attacks = Squad.TakeClosestAttackPairs(squad, defenderVisuals.Squad);

                for (int p = 0; p < attacks.Length; p++)
                {
                    // Each pair routine is kept so that the end of the routine can wait on all of
                    // them before resupplying and updating the indicators.
                    routineWaitList.Add(Routine.Start(DoSingleAttack(attacks[p])));
                    yield return new WaitForSeconds(0.04f);
                }

                if (i < amountOfResupplies - 1)
                {
                    // Between rounds there is a 0.1 s pause; then the attacker refills, and only
                    // after that the defender.
                    yield return new WaitForSeconds(0.1f);
                    yield return squad.FullResupply(attackDirection, 0.004f);
                    yield return defenderVisuals.Squad.FullResupply(attackDirection, 0.004f);
                }
            }

            yield return new WaitForSeconds(0.15f);
            yield return new WaitForRoutines(routineWaitList);

            if (squad.IsResupplyNeeded())
                squad.RequestResupply();

            defenderVisuals.Squad.RequestResupply();

            unitVisuals.UpdateStrengthIndicator();
            defenderVisuals.UpdateStrengthIndicator();
        }
        private IEnumerator DoSingleAttack(Squad.AttackPair attack)
        {
            // The attacker stops 0.05 units short of the defender's position as read when the move
            // starts, and then both pawns are removed together.
            yield return Routine.Start(attack.attacker.MoveAttack(attack.defender.transform.position, 0.05f, DG.Tweening.Ease.OutQuad));
            attack.attacker.KillPawn();
            attack.defender.KillPawn();
        }
    }
}
