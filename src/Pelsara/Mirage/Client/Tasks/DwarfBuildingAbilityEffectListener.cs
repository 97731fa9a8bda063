/*
 * Plays a dwarf building's ability. The building on the source tile animates, a bolt flies from it
 * to the affected tile, a heal effect appears there and a heal popup follows. Both tile positions
 * are read from the visuals service before the animation starts, so both tiles need visuals.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using System.Collections;
    using Client.Results;
    using Graphics.AbilityGraphics;
    using Mirage.Pooling;  
    using UI.Windows.Gameplay;
    using UnityEngine;
    using Framework.Routines;

    public class DwarfBuildingAbilityEffectListener : GenericEffectListener
    {     
        [SerializeField] private float animationToBoltTime = 0.5f;
        [SerializeField] private float boltDuration = 1f;
        [SerializeField] private float effectToPopupTime = 0.3f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // The bolt needs both a source tile and an affected tile as its endpoints. Without
            // them, onFinished is called at once and nothing plays.
            if (gameResult.AffectedTiles.Length <= 0 || gameResult.SourceTile == null)
            {
                onFinished();
                return;
            }

            Framework.Routines.Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 startPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;

            TriggerBuildingAbilityAnimation(gameResult.SourceTile);

            yield return new WaitForSeconds(animationToBoltTime);
            
            float damagelifetime = boltDuration;
            
            // The bolt starts after animationToBoltTime, giving the building animation time to
            // play first. boltDuration is passed as the bolt's lifetime.
            yield return FireBolt(startPosition, targetPosition, VisualEffectsPoolType.DwarfBuildingBolt, 0.5f, 0.1f, 0f, damagelifetime, 2f);
            
            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.HealEffectAffected);
            yield return new WaitForSeconds(effectToPopupTime);

            ShowIconPopup(EffectIconPoolType.Heal, targetPosition, gameResult.AffectedTileDataAmount);

            // onFinished follows the heal popup directly, with no closing delay.
            onFinished();
        }
    }
}
