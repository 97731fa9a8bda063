using Pelsara.Framework.Routines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericCommandHealListener : GenericEffectListener
    {
        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // An empty result skips all visuals and completes synchronously.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowVisuals(gameResult, onFinished));
        }

        private IEnumerator ShowVisuals(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // The command phase is yielded before the heal phase, so the heal effects start only
            // after the command effects have been awaited.
            yield return ShowCommanded(gameResult);
            yield return ShowHealed(gameResult);
            onFinished();
        }

        private IEnumerator ShowHealed(Results.GenericAbilityEffectResult gameResult)
        {
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                // Each effect is placed 0.2 units above the tile's visual position.
                PoolMember healEffect = SimplePool.SpawnType<VisualEffectsPoolType>(VisualEffectsPoolType.HealEffectAffected, targetPosition + Vector3.up * 0.2f);
                // Heal routines are fire-and-forget. The phase lasts the fixed 0.3 s below,
                // whatever the effect's own length of 1.
                Routine.Start(healEffect.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(0, 1));
            }

            yield return new WaitForSeconds(0.3f);
        }

        private IEnumerator ShowCommanded(Results.GenericAbilityEffectResult gameResult)
        {
            // Command routines are kept per tile so that all of them can be awaited together.
            Routine[] routines = new Routine[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                PoolMember commandEffect = SimplePool.SpawnType<VisualEffectsPoolType>(VisualEffectsPoolType.GenericCommandAffected, targetPosition + Vector3.up * 0.2f);
                PlayAbilityEffect playEffect = commandEffect.GetComponent<PlayAbilityEffect>();
                // Each command effect gets 0.5 as its duration argument.
                routines[i] = Routine.Start(playEffect.TriggerStartEffectRoutine(0, 0.5f));
            }

            yield return new WaitForRoutines(routines);
        }
    }
}
