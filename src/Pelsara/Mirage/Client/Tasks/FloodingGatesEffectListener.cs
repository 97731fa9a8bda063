/*
 * Plays the flooding gates ability in three steps. One large effect appears at a fixed world
 * position, set up for the acting player's type. A splash then appears on each affected tile,
 * followed by damage popups and onFinished. The tile positions gathered for the splashes are
 * cached and reused for the popups. With defaults, splashes appear 0.5 seconds after the main
 * effect, and popups and onFinished at 1.0 seconds.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Client.Results;
    using Graphics;
    using Graphics.AbilityGraphics;
    using Mirage.Configs.Players;
    using Mirage.Pooling;
    using Pelsara.Pooling;
    using UI.Windows.Gameplay;
    using UnityEngine;
    using Framework.Routines;

    public class FloodingGatesEffectListener : GenericEffectListener
    {
        /// <summary>
        /// The world position of the main effect, independent of any tile; defaults to (2.5, 2.5,
        /// 2.5).
        /// </summary>
        [SerializeField] private Vector3 effectPosition = new Vector3(2.5f, 2.5f, 2.5f);
        [SerializeField] private float effectToAreaTime = 0.5f;
        [SerializeField] private float areaToDamageTime = 0.5f;
        [SerializeField] private float damagePopupDelay = 0.1f;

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
            PlayerType playerType = gameResult.Player.GetPlayerType();
            PoolMember poolEffect = SimplePool.SpawnType(VisualEffectsPoolType.FloodingGates, effectPosition, Quaternion.identity);         
            Framework.Routines.Routine effectRoutine = Framework.Routines.Routine.Start(poolEffect.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(0.3f, 0.5f));

            // Initialize the effect for the specific player type
            ActivateOnPlayerType[] objects = poolEffect.GetComponentsInChildren<ActivateOnPlayerType>(true);

            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].Initialize(playerType);
            }

            yield return new WaitForSeconds(effectToAreaTime);

            Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                targetPositions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                
                SpawnEffectAtPosition(targetPositions[i], VisualEffectsPoolType.FloodingGatesAffected, 0.05f);
            }

            yield return new WaitForSeconds(areaToDamageTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                // AffectedTileData is read with the affected tile's index, so it must be at least
                // as long as AffectedTiles.
                ShowIconPopup(EffectIconPoolType.Damage, targetPositions[i], gameResult.AffectedTileData[i].amount);
            }

            // onFinished comes right after the popups are shown, with no closing wait.
            onFinished();
        }
    }
}
