/*
 * Animates a duel between this task's hero and another hero when an attack result against a hero
 * arrives. OnInitialize registers OnAttack through an AttackResultGroup for TileObjectType.Hero,
 * and OnReset removes its listeners. OnAttack runs AttackRoutine owned by this task and calls
 * onFinished when the routine ends. Both pawns turn to face each other, wait 0.2 s and attack
 * together.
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
    public class HeroAttacksHeroTask : HeroResultTask
    {
        private AttackResultGroup attackResult;


        public HeroAttacksHeroTask() : base() { }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            attackResult = new AttackResultGroup(OnAttack, hero, TileObjectType.Hero);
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
            var attackedHero = (Hero)result.attackResult.Defender;
            var attackedHeroVisuals = visualsManager.Reference.GetHeroVisuals(attackedHero);
            // The vector runs from defender to attacker, so the defender looks along it and the
            // attacker along its negation, each over 0.3 s.
            var attackDirection = (heroVisuals.WorldPosition - attackedHeroVisuals.WorldPosition).normalized;

            attackedHeroVisuals.SpawnedPawn.LookAt(attackDirection, 0.3f);
            heroVisuals.SpawnedPawn.LookAt(-attackDirection, 0.3f);

            yield return new WaitForSeconds(0.2f);

            heroVisuals.SpawnedPawn.Attack();
            attackedHeroVisuals.SpawnedPawn.Attack();

            // The closing wait uses the attacker's ImpactTime when this hero's Strength is above
            // zero and the defender's otherwise.
            yield return new WaitForSeconds(hero.Strength > 0 ? heroVisuals.SpawnedPawn.ImpactTime : attackedHeroVisuals.SpawnedPawn.ImpactTime);
        }
    }
}
