/*
 * Plays a healing link. A chain runs from the start position to each affected tile, and after
 * startToImpactTime a heal impact plays on each target. After further waits, heal amounts appear
 * as popups and onFinished is called. Results with no affected tiles or no source tile finish at
 * once. The timings are fixed waits; nothing waits on the chain routines themselves.
 */
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using System;
using System.Collections;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericHealLinkListener : GenericEffectListener
    {
        [SerializeField] private float chainsDuration = 1.5f;
        [SerializeField] private float startToImpactTime = 0.5f;
        [SerializeField] private float impactToPopupTime = 0.3f;
        [SerializeField] private float popupToFinishTime = 0.2f;

        public override bool ShowTrigger { get { return true; } }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            if(gameResult.AffectedTiles.Length <= 0 || gameResult.SourceTile == null)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 startPosition = GetStartPosition(gameResult);

            // Targets use raw tile visual positions rather than GetTargetPositions, so a base tile
            // is not moved to the player's base position here.
            Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                // Chain routines are discarded; a chain that outlasts startToImpactTime keeps
                // running while impacts play.
                SpawnChains(startPosition, targetPositions[i], VisualEffectsPoolType.KindredsGraceChain, duration: chainsDuration);
            }

            yield return new WaitForSeconds(startToImpactTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.HealEffectAffected);
            }

            yield return new WaitForSeconds(impactToPopupTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // Each tile's popup uses AffectedTileData at the same index, and a zero amount
                // shows nothing.
                ShowIconPopup(EffectIconPoolType.Heal, targetPositions[i], gameResult.AffectedTileData[i].amount);
            }

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }
    }
}
