/*
 * Animates this task's hero attacking a building when an attack result aimed at a building
 * arrives. OnInitialize registers OnAttack through an AttackResultGroup for
 * TileObjectType.Building, and OnReset removes those listeners and drops the group. OnAttack runs
 * AttackRoutine as a routine owned by this task and hooks onFinished to its finish event, so the
 * caller resumes when the animation ends.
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

namespace Pelsara.Mirage.Client.Tasks
{
    public class HeroAttacksBuildingTask : HeroResultTask
    {
        private AttackResultGroup attackResult;


        public HeroAttacksBuildingTask():base() { }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            attackResult = new AttackResultGroup(OnAttack, hero, TileObjectType.Building);
        }

        /// <summary>
        /// Must follow OnInitialize, since it uses the group created there.
        /// </summary>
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
            var attackedBuilding = (Building)result.attackResult.Defender;
            var buildingVisuals = visualsManager.Reference.GetBuildingVisuals(attackedBuilding);
            // The vector points from the building to the hero, so the hero turns to its negation,
            // facing the building, over 0.3 s.
            var attackDirection = (heroVisuals.WorldPosition - buildingVisuals.transform.position).normalized;

            heroVisuals.SpawnedPawn.LookAt(-attackDirection, 0.3f);

            yield return new WaitForSeconds(0.2f);

            heroVisuals.SpawnedPawn.Attack();
            buildingVisuals.BuildingObject.AttackStart();

            // The building's attack state lasts the pawn's ImpactTime, which is the routine's last
            // wait.
            yield return new WaitForSeconds(heroVisuals.SpawnedPawn.ImpactTime);

            buildingVisuals.BuildingObject.AttackStop();
        }
    }
}
