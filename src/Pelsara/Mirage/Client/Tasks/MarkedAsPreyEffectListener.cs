/*
 * Shows a mark on the result's AffectedTile. If the unit survives the hit, a damage popup follows;
 * otherwise the effect switches to its death animation. In both cases the result's ability
 * iterator is then advanced and the finish callback runs.
 */
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class MarkedAsPreyEffectListener :GenericEffectListener
    {
        [SerializeField] string effectDeathtriggerName;
        [SerializeField] float effectDuration = 2;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }

        public override void OnResultActivated (GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            Routine.Start (ShowEffect (gameResult, onFinished));
        }

        IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            Vector3 sourcePosition = visualsService.Reference.GetTileVisuals (gameResult.AffectedTile).transform.position;
            PoolMember effect;
            SpawnEffectAtPosition (out effect, sourcePosition, VisualEffectsPoolType.MarkedAsPreyAffected, 0.1f, 0f, 1f);
            // Survival test: a unit with strength 5 hit for 3 takes the popup path, while strength
            // 3 hit for 3 takes the death path.
            if(gameResult.AffectedTile.Unit.Strength > gameResult.AffectedTileDataAmount)
            {
                
                yield return new WaitForSeconds(effectDuration);
                ShowIconPopup (EffectIconPoolType.Damage, sourcePosition, gameResult.AffectedTileDataAmount);
            }

            else{
                // The death path fires the animator trigger named in the inspector and shows no
                // popup.
                effect.GetComponent<Animator> ().SetTrigger (effectDeathtriggerName);
                yield return new WaitForSeconds (effectDuration);
            }
            // The iterator is advanced on both paths, before the finish callback.
            gameResult.AbilityIterator++;
            onFinished ();
        }
    }


}
