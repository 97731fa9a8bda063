using Pelsara.Framework.Routines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Configs.Players;
using DG.Tweening;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericConvertBoltListener : GenericEffectListener
    {
        /// <summary>
        /// Used both as the bolts' duration argument and as the wait before the convert effects
        /// appear, so one edit changes both.
        /// </summary>
        [SerializeField] private float boltDuration = 1f;
        /// <summary>
        /// Passed to FireBolts as its height offset argument.
        /// </summary>
        [SerializeField] private float boltTargetHeightOffset = 1f;
        /// <summary>
        /// Serves as the convert effect's duration argument and as the final wait before
        /// onFinished.
        /// </summary>
        [SerializeField] private float turnToFinishTime = 1f;

        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles there are no bolts or conversions to show, so the method
            // finishes immediately.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(Results.GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 startPosition = GetStartPosition(gameResult);
            Vector3[] targetPositions = GetTargetPositions(gameResult);

            // The returned routines are not awaited here; the WaitForSeconds below sets when the
            // conversion starts.
            Routine[] boltRoutines = FireBolts(startPosition, targetPositions, VisualEffectsPoolType.GenericConvertBolt, 0.1f, boltTargetHeightOffset, 0.0f, boltDuration, 2);

            yield return new WaitForSeconds(boltDuration);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                // The convert effect sits 0.1 units above the tile.
                PoolMember effect = SimplePool.SpawnType<VisualEffectsPoolType>(
                    VisualEffectsPoolType.GenericConvert, targetPosition + Vector3.up * 0.1f
                );

                PlayAbilityEffect abilityEffect = effect.GetComponent<PlayAbilityEffect>();
                Routine.Start(abilityEffect.TriggerStartEffectRoutine(0f, turnToFinishTime));

                // A new list is built per tile. It stays empty when the tile has neither a unit
                // nor a hero, and the rotator then gets an empty list.
                List<Transform> pawnTransforms = new List<Transform>();
                // A unit takes precedence: every pawn in its squad is collected, and the hero
                // branch is reached only when the tile has no unit.
                if (gameResult.AffectedTiles[i].Unit != null)
                {
                    Squad squad = visualsService.Reference.GetUnitVisuals(gameResult.AffectedTiles[i].Unit).Squad;
                    for (int j = 0; j < squad.PawnList.Count; j++)
                    {
                        pawnTransforms.Add(squad.PawnList[j].transform);
                    }
                }
                else if (gameResult.AffectedTiles[i].Hero != null)
                {
                    // A hero contributes its single spawned pawn.
                    pawnTransforms.Add(visualsService.Reference.GetHeroVisuals(gameResult.AffectedTiles[i].Hero).SpawnedPawn.transform);
                }

                effect.GetComponent<ConvertRotator>().SetParentForRotationAnimation(pawnTransforms);
            }

            yield return new WaitForSeconds(turnToFinishTime);
            onFinished();
        }
    }
}
