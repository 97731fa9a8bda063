/*
 * Plays a growth potion on the result's AffectedTile: a spawn effect appears, a heal popup with
 * the result's amount follows after effectToPopupTime, and the finish callback runs after
 * popupToFinishTime.
 */
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class PotionOfGrowthEffectListiner : GenericEffectListener
    {
        [SerializeField] float effectToPopupTime = 0.5f;
        [SerializeField] float popupToFinishTime = 0.2f;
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
            Vector3 targetPosition = visualsService.Reference.GetTileVisuals (gameResult.AffectedTile).transform.position;
            SpawnEffectAtPosition (targetPosition, VisualEffectsPoolType.PotionOfGrowth, 0.1f, 0f, 1f);
            yield return new WaitForSeconds (effectToPopupTime);
            // The heal comes from the single AffectedTileDataAmount; with defaults the popup
            // appears 0.5 s in and the sequence ends at 0.7 s.
            var heal = gameResult.AffectedTileDataAmount;
            ShowIconPopup (EffectIconPoolType.Heal, targetPosition, heal);
            yield return new WaitForSeconds (popupToFinishTime);
            onFinished ();
        }
    }


}
