/*
 * Shows a healing building ability. The source tile's building animation plays, and after
 * animationToEffectTime a heal effect appears on each affected tile. After effectToPopupTime a
 * heal popup follows on each affected tile, and then the finish callback runs. An empty affected
 * list calls the callback at once and plays no animation.
 */
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class KnightBuildingAbilityEffectListener : GenericEffectListener
    {
        [SerializeField] float animationToEffectTime = 0.8f;
        [SerializeField] float effectToPopupTime = 0.3f;
        public override bool ShowTrigger {
            get { return true; }
        }

        public override void OnResultActivated (GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            if(gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowAbility(gameResult, onFinished));
        }

        IEnumerator ShowAbility(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            TriggerBuildingAbilityAnimation(gameResult.SourceTile);
            
            yield return new WaitForSeconds(animationToEffectTime);

            // onFinished comes only after ShowAffected's own wait, provided the routine runner
            // steps into a yielded enumerator.
            yield return ShowAffected(gameResult);

            onFinished();
        }

        IEnumerator ShowAffected(GenericAbilityEffectResult gameResult)
        {
            // Positions are kept from the effect pass so that the popups appear at the same points
            // after the wait.
            Vector3[] positions = new Vector3[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                positions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                SpawnEffectAtPosition(positions[i], VisualEffectsPoolType.HealEffectAffected, 0.1f, 0f, 1f);
            }

            yield return new WaitForSeconds(effectToPopupTime);
            
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // Every tile shows the same single AffectedTileDataAmount, not a per-tile value.
                ShowIconPopup(EffectIconPoolType.Heal, positions[i], gameResult.AffectedTileDataAmount);
            }
        }
    }


}
