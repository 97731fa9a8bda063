/*
 * Shows a reverse-damage area effect on the source tile, then a damage popup on the affected tile
 * effectToPopupTime later. onFinished is called popUpToFinishTime after that, 0.5 seconds in total
 * with defaults.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using System.Collections;
    using Client.Results;
    using Mirage.Pooling;  
    using UI.Windows.Gameplay;
    using UnityEngine;
    using Framework.Routines;

    public class ReverseDamageAreaAbilityEffectListener : GenericEffectListener
    {      
        [SerializeField] private float effectToPopupTime = 0.3f;
        [SerializeField] private float popUpToFinishTime = 0.2f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles there is no popup target, so onFinished is called at once and
            // no routine starts.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Framework.Routines.Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // The area effect is placed on the source tile, while the popup goes on the affected
            // tile.
            SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.ReverseDamageArea);

            yield return new WaitForSeconds(effectToPopupTime);

            var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            ShowIconPopup(EffectIconPoolType.Damage, targetPosition, gameResult.AffectedTileDataAmount);

            yield return new WaitForSeconds(popUpToFinishTime);

            onFinished();
        }
    }
}
