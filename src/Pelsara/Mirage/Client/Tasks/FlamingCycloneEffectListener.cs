/*
 * Shows the flaming cyclone ability in four phases. A cyclone spawns near the acting player's base
 * line facing the target, pushed units slide to new tiles, damage effects and popups appear where
 * each damaged unit ended up, and then onFinished is called. The pushedTiles map built in the push
 * phase links each pushed source tile to its destination, and the damage phase uses it to place
 * effects. The cyclone's own effect routine gets the sum of the four remaining phase times so it
 * lasts to the end, 4 seconds with defaults.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Board;
    using Client.Results;
    using Configs.Players;
    using Graphics;
    using Graphics.AbilityGraphics;
    using Mirage.Pooling;
    using Pelsara.Pooling;
    using UI.Windows.Gameplay;
    using UnityEngine;
    using Framework.Routines;

    public class FlamingCycloneEffectListener : GenericEffectListener
    {
        [SerializeField] private float effectToPushTime = 1.0f;
        [SerializeField] private float pushDuration = 1.0f;
        [SerializeField] private float pushToDamageTime = 1.0f;
        [SerializeField] private float damageToPopupTime = 1.0f;
        [SerializeField] private float popupToFinishTime = 1.0f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Framework.Routines.Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            PlayerType playerType = gameResult.Player.GetPlayerType();
            Vector3 basePosition = abilityService.Reference.GetPlayerBasePosition(playerType);

            // First move Wind effect PoolMember to Target x value and Base Player z value
            Vector3 windPosition = new Vector3();
            
            // Only x and z are set; y stays at 0 from the default constructor.
            windPosition.x = targetPosition.x;
            windPosition.z = basePosition.z;
            
            var direction = targetPosition - windPosition;
            // Moves the spawn one unit toward the target. If x and z already match and target y is
            // 0, the direction is zero and normalized stays zero, so there is no shift.
            windPosition += direction.normalized;

            var poolEffect = SimplePool.SpawnType(VisualEffectsPoolType.FlamingCyclone, windPosition, Quaternion.identity);
            poolEffect.transform.LookAt(targetPosition);
            Framework.Routines.Routine effectRoutine = Framework.Routines.Routine.Start(poolEffect.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(0f, effectToPushTime + pushToDamageTime + damageToPopupTime + popupToFinishTime));

            yield return new WaitForSeconds(effectToPushTime);

            Dictionary<Tile, Tile> pushedTiles = new Dictionary<Tile, Tile>();
            // The loop runs over SourceTiles but indexes AffectedTiles, so AffectedTiles needs at
            // least as many entries as SourceTiles.
            for (int i = 0; i < gameResult.SourceTiles.Length; ++i)
            {
                // Together with the inner check, a push is shown only when the affected tile has
                // no base and either holds no tile object or is already a key in pushedTiles.
                if (gameResult.AffectedTiles[i].TileObject == null || gameResult.AffectedTiles[i].Base != null || pushedTiles.ContainsKey(gameResult.AffectedTiles[i]))
                {
                    if (gameResult.AffectedTiles[i].Base == null)
                    {
                        PushEffect(gameResult.SourceTiles[i], gameResult.AffectedTiles[i], VisualEffectsPoolType.PushGraphics, pushDuration, pushDuration);
                        // Dictionary.Add needs each source tile to appear once; a repeated source
                        // tile would throw.
                        pushedTiles.Add(gameResult.SourceTiles[i], gameResult.AffectedTiles[i]);
                    }
                }
            }

            // Damage
            yield return new WaitForSeconds(pushToDamageTime);

            gameResult.AbilityIterator++;

            Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Tile tile = gameResult.AffectedTiles[i];

                // An affected tile that is a key in pushedTiles was a push source. Its damage is
                // drawn at the destination tile, where the unit now stands.
                if (pushedTiles.ContainsKey(tile))
                {
                    targetPositions[i] = visualsService.Reference.GetTileVisuals(pushedTiles[tile]).transform.position;
                }
                else
                {
                    targetPositions[i] = visualsService.Reference.GetTileVisuals(tile).transform.position;
                }
                
                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.FlamingCycloneAffected);
            }

            yield return new WaitForSeconds(damageToPopupTime);

            // The popups reuse targetPositions, so each one lands where its damage effect did.
            // AffectedTileData is read by the same index.
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                ShowIconPopup(EffectIconPoolType.Damage, targetPositions[i], gameResult.AffectedTileData[i].amount);
            }

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }
    }
}
