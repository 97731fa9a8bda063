/*
 * Plays a heal-style sequence for an ability result: an area effect and a heal effect at the
 * source tile, then a heal icon popup over the affected tile, and then the completion callback.
 * OnResultActivated decides whether to animate at all and otherwise hands off to a timed
 * coroutine, which is then the only place onFinished is called.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using Pelsara.Framework.Audio;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Configs.Players;
    using Pelsara.Mirage.Graphics;
    using Pelsara.Mirage.Pooling;
    using UnityEngine;
    using System;

    public class GenericBoostAbilityEffectListener : GenericEffectListener {

        private readonly ServiceReference<IGrid> grid = default;
        
        /// <summary>
        /// The three delays run one after another, so with defaults the callback fires 0.8 + 0.3 +
        /// 0.2 = 1.3 seconds after the coroutine starts.
        /// </summary>
        [SerializeField] private float areaToEffectTime = 0.8f;
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float popUpToFinishTime = 0.2f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            // Net of all per-tile amounts; mixed signs can cancel, e.g. +2 and -2 give 0, and the
            // effect is skipped.
            int tally = 0;

            for (int index = 0; index < gameResult.AffectedTiles.Length; index++) {

                tally += gameResult.AffectedTileData[index].amount;
                
            }
                
            if (gameResult.AffectedTiles.Length <= 0 || gameResult.SourceTile == null || tally == 0) {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));

        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished) {

            SpawnEffectAtTile(gameResult.SourceTile,VisualEffectsPoolType.ReverseHealArea);

            yield return new WaitForSeconds(areaToEffectTime);

            SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.HealEffectAffected);

            yield return new WaitForSeconds(effectToPopupTime);

            var target = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile);

            Vector3 targetPosition = target.transform.position;

            ShowIconPopup(EffectIconPoolType.Heal, targetPosition, gameResult.AffectedTileDataAmount);

            yield return new WaitForSeconds(popUpToFinishTime);

            onFinished();
        }
    }
}
