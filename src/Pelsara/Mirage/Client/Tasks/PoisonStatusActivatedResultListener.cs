/*
 * Listens for poison activation results and plays a poison effect followed by a negated damage
 * popup at the unit's or hero's world position, then signals completion. OnInitialize registers
 * the handler with the IsResultForMe filter, and OnReset removes it with the same pair, so both
 * calls must keep matching arguments. The popup and effect spawning go through private helpers
 * that use the pool directly.
 */
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Pooling;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public sealed class PoisonStatusActivatedResultListener : TileObjectResultTask
    {
        ServiceReference<IGameService> gameService;
        ServiceReference<VisualsManager> visualsManager;

        [SerializeField] float effectToPopupTime = 0.2f;
        [SerializeField] float popupToFinishTime = 0.2f;

        protected override void OnInitialize ()
        {
            var resultQueue = gameService.Reference.GameResultQueue;
            // Only results that IsResultForMe accepts reach OnPoisonEffectActivated.
            resultQueue.AddResultListener<PoisonStatusActivated>(OnPoisonEffectActivated, IsResultForMe);
        }

        public override void OnReset ()
        {
            var resultQueue = gameService.Reference.GameResultQueue;
            resultQueue.RemoveResultListener<PoisonStatusActivated>(OnPoisonEffectActivated, IsResultForMe);
        }

        private void OnPoisonEffectActivated(PoisonStatusActivated gameResult, System.Action onFinished)
        {
            // With no resolved object or a zero amount there is nothing to show, but the callback
            // still fires so the caller is not left waiting.
            if(gameResult.TileObject == null || gameResult.Amount == 0)
            {
                onFinished();
                return;
            }

            Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(PoisonStatusActivated gameResult, System.Action onFinished)
        {
            // The position stays at the zero vector when the object is neither a unit nor a hero,
            // which puts the effect at the world origin.
            Vector3 targetPosition = default(Vector3);
            if(gameResult.Unit != null)
            {
                targetPosition = visualsManager.Reference.GetUnitVisuals(gameResult.Unit).WorldPosition;
            }
            else if(gameResult.Hero != null)
            {
                targetPosition = visualsManager.Reference.GetHeroVisuals(gameResult.Hero).WorldPosition;
            }
            SpawnEffectAtPosition(targetPosition, VisualEffectsPoolType.PoisonStatusEffectActivated, 0.1f, 0f, 1f);
            yield return new WaitForSeconds(effectToPopupTime);
            ShowIconPopup(targetPosition, gameResult.Amount);
            yield return new WaitForSeconds(popupToFinishTime);

            onFinished();
        }

        void ShowIconPopup (Vector3 position, int amount = 0)
        {
            // The amount is negated for display: poison 2 shows as -2.
            amount *= -1;
            // The popup spawns half a unit above the position and despawns once the promise from
            // its value display completes.
            var iconObject = SimplePool.SpawnType<EffectIconPoolType>(EffectIconPoolType.Damage, position + Vector3.up * 0.5f);
            var icon = iconObject.GetComponent<EffectIcon>();
            var promise = icon.ShowValue(amount);
            promise.Done(() =>
            {
                icon.Despawn();
            });
        }

        Routine SpawnEffectAtPosition(
            Vector3 position, 
            VisualEffectsPoolType effect, 
            float verticalOffset = 0.1f, 
            float delay = 0f, 
            float duration = 1f)
        {
            // Spawns the pooled effect raised by verticalOffset and starts its start-effect
            // routine; the returned Routine goes unused in ShowEffect.
            PoolMember member = SimplePool.SpawnType<VisualEffectsPoolType>(effect, position + Vector3.up * verticalOffset);
            Routine routine = Routine.Start(member.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(delay, duration));
            return routine;
        }
    }
}
