/*
 * Shows a direct damage hit on the result's affected tile, then a damage popup, then calls
 * onFinished. The effect is aimed one unit along +z for the local side and along −z for the remote
 * player. The popup appears effectToPopupTime after the spawn, and onFinished comes
 * popupToFinishTime after that, 0.7 seconds in total with defaults.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using System.Collections;
    using Client.Results;
    using Mirage.Configs.Players;
    using Mirage.Pooling;  
    using UI.Windows.Gameplay;
    using UnityEngine;

    public class DirectDamageEffectListener : GenericEffectListener
    {      
        [SerializeField] private float effectToPopupTime = 0.5f;
        [SerializeField] private float popupToFinishTime = 0.2f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no affected tiles there is nothing to show. onFinished is called synchronously
            // so the caller does not wait on a coroutine that never ran.
            if (gameResult.AffectedTiles.Length <= 0)
            {
                onFinished();
                return;
            }

            Framework.Routines.Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Vector3 targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;
            Vector3 direction = Vector3.forward;

            if (gameResult.Player.GetPlayerType() == PlayerType.RemotePlayer)
            {
                direction = -Vector3.forward;
            }

            // Gives the spawn a point one unit past the tile in the facing direction. For example,
            // a tile at (3,0,5) gives (3,0,4) for the remote player.
            Vector3 effectTargetPosition = targetPosition + direction;

            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.DirectDamageEffect, 0.1f, 0f, 1f, true, effectTargetPosition);
            
            yield return new WaitForSeconds(effectToPopupTime);

            ShowIconPopup(EffectIconPoolType.Damage, targetPosition, gameResult.AffectedTileDataAmount);

            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }
    }
}
