/*
 * Plays a chained heal for an ability result. A source effect appears at the result's
 * AffectedTile, and chains then spread outward to each affected tile in order of distance. Heal
 * effects and heal popups then appear on every affected tile, and the finish callback runs.
 * OnResultActivated returns at once on an empty tile list; otherwise one routine steps through the
 * phases using the serialized timings. The sum of those timings also sets how long the source
 * effect lives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class KindredsGraceEffectListener : GenericEffectListener
    {
        [SerializeField] float mainEffectToChainsTime = 1f;
        [SerializeField] float chainsDuration = 1.5f;
        [SerializeField] float delayBetweenChains = 0.1f;
        [SerializeField] float chainsToAffectedTime = 0.3f;
        [SerializeField] float affectedToPopupTime = 0.3f;
        [SerializeField] float popupToFinishTime = 0.2f;

        public override bool ShowTrigger {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            // With no affected tiles there is nothing to link, so the callback fires at once and
            // no routine starts.
            if(gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowLink(gameResult, onFinished));
        }

        IEnumerator ShowLink(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            // The chain origin is the single AffectedTile, which can also be one of the
            // AffectedTiles.
            var startPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            List<Tile> affectedTiles = new List<Tile>();
            // Positions are cached per tile so that sorting and the nearest-tile search don't
            // repeat visual lookups; Dictionary.Add throws if the same tile is listed twice.
            Dictionary<Tile, Vector3> tilePositions = new Dictionary<Tile, Vector3>();
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                var tile = gameResult.AffectedTiles[i];
                affectedTiles.Add(tile);
                var position = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                tilePositions.Add(tile, position);
            }
            affectedTiles = affectedTiles.OrderBy(tile => Vector3.Distance(startPosition, tilePositions[tile])).ToList();
            
            // The source effect lives through every phase plus 0.1 s, plus one chain delay for
            // each tile after the first: with defaults and three tiles, 1 + 0.3 + 0.3 + 0.2 + 0.1
            // + 0.1 * 2 = 2.1 s.
            var duration = mainEffectToChainsTime + chainsToAffectedTime + affectedToPopupTime + popupToFinishTime + 0.1f;
            if(affectedTiles.Count > 1)
            {
                duration += delayBetweenChains * (affectedTiles.Count - 1);
            }
            SpawnEffectAtPosition(startPosition, VisualEffectsPoolType.KindredsGraceSource, 0f, 0f, duration);
            
            yield return new WaitForSeconds(mainEffectToChainsTime);

            int chainsStarted = 0;
            for (int i = 0; i < affectedTiles.Count; i++)
            {
                var affectedTile = affectedTiles[i];
                Vector3 targetPosition = tilePositions[affectedTile];
                // A tile sitting exactly at the start position gets no chain, does not count
                // toward chainsStarted and adds no delay.
                if(targetPosition != startPosition)
                {
                    // Each chain starts from the closest point already reached, either the source
                    // or an earlier tile in sorted order, so the chains grow outward as a tree.
                    Vector3 nearestPosition = startPosition;
                    var nearestDistance = Vector3.Distance(startPosition, targetPosition);
                    for (int j = 0; j < i; j++)
                    {
                        var position = tilePositions[affectedTiles[j]];
                        var distance = Vector3.Distance(targetPosition, position);
                        if(distance < nearestDistance)
                        {
                            nearestDistance = distance;
                            nearestPosition = position;
                        }
                    }
                    // Later chains get shorter lifetimes so they all end at about the same moment:
                    // with defaults the third chain lasts 1.5 - 2 * 0.1 = 1.3 s.
                    var realDuration = chainsDuration - (chainsStarted * delayBetweenChains);
                    SpawnChains(nearestPosition, targetPosition, VisualEffectsPoolType.KindredsGraceChain, 0.2f, 0.2f, 0f, realDuration);
                    chainsStarted++;

                    // There is no wait after the last tile, so the next phase follows right away.
                    if(i < affectedTiles.Count - 1)
                    {
                        yield return new WaitForSeconds(delayBetweenChains);
                    }
                }
            }

            yield return new WaitForSeconds(chainsToAffectedTime);

            // Heal effects and popups follow the original result order, not the sorted order, so
            // index i stays matched to AffectedTileData[i].
            Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.HealEffectAffected, 0.1f, 0f, 1f);
            }

            yield return new WaitForSeconds(affectedToPopupTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                ShowIconPopup(EffectIconPoolType.Heal, targetPositions[i], gameResult.AffectedTileData[i].amount);
            }

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }
    }
}
