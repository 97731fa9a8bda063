/*
 * Plays the dark harvest visual on the acting player's side of the board, then shows damage popups
 * and reports completion. After effectStartTime, ShowEffect scans every board tile and keeps those
 * whose tile object belongs to the acting player's type and that hold a unit or a hero. It spawns
 * an even or odd variant on each with a growing stagger. It then waits for the last staggered
 * spawn plus damagePopupDelay, shows one damage popup per affected tile, waits finishDelay and
 * calls onFinished.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using System.Collections;
    using Board;
    using Client.Results;
    using Mirage.Pooling;  
    using UI.Windows.Gameplay;
    using UnityEngine;

    public class DarkHarvestEffectListener : GenericEffectListener
    {      
        [SerializeField] private float effectStartTime = 1.0f;
        [SerializeField] private float effectLifeTime = 1.0f;
        [SerializeField] private float effectStagger = 0.1f;
        [SerializeField] private float damagePopupDelay = 1.0f;
        [SerializeField] private float finishDelay = 1.0f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        /// <summary>
        /// Starts the coroutine and returns at once. onFinished fires only when the coroutine ends,
        /// after effectStartTime, damagePopupDelay, the total stagger and finishDelay have passed.
        /// </summary>
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Framework.Routines.Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            yield return new WaitForSeconds(effectStartTime);
            
            GameBoard board = gameService.Reference.GameBoard;
            
            int effectCount = 0;

            for (int i = 0; i < board.Count; i++)
            {
                Tile tile = gameService.Reference.GameBoard[i];
                
                // Empty tiles are skipped before Controller is read, because reading it needs a
                // tile object.
                if (tile.TileObject == null)
                {
                    continue;
                }

                bool playerTileObject = gameResult.Player.GetPlayerType() == tile.TileObject.Controller.GetPlayerType();
                
                if (!playerTileObject)
                {
                    continue;
                }

                if (tile.Unit != null || tile.Hero != null)
                {
                    // Tests whether the board index is even. For i = 4, 2.0 equals 2, so the even
                    // variant is used; for i = 3, 1.5 differs from 1, so the odd variant is used.
                    // Parity follows the board index, not the count of matched tiles.
                    if (i / 2f == (i / 2))
                    {
                        float lifeTime = effectLifeTime;
                        SpawnEffectAtTile(tile, VisualEffectsPoolType.DarkHarvestEven, 0.1f, effectStagger * effectCount, lifeTime);
                    }
                    else
                    {
                        float lifeTime = effectLifeTime;
                        SpawnEffectAtTile(tile, VisualEffectsPoolType.DarkHarvestOdd, 0.1f, effectStagger * effectCount, lifeTime);
                    }
                    
                    // Only tiles that got an effect are counted, so the stagger value grows 0,
                    // 0.1, 0.2 with the default effectStagger, however many tiles were skipped.
                    effectCount++;
                }
            }


            // With defaults and five effects this waits 1.0 + 0.1 × 5 = 1.5 seconds, so the popups
            // come after the last staggered spawn.
            yield return new WaitForSeconds(damagePopupDelay + (effectStagger * effectCount));
            
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Tile tile = gameResult.AffectedTiles[i];
                // AffectedTileData is read by the same index, so it needs at least as many entries
                // as AffectedTiles.
                int amount = gameResult.AffectedTileData[i].amount;

                Vector3 position = visualsService.Reference.GetTileVisuals(tile).transform.position;
                
                ShowIconPopup(EffectIconPoolType.Damage, position, amount);                
            }

            yield return new WaitForSeconds(finishDelay);

            onFinished();
        }
    }
}
